/*
 * Plain data record: an avatar's ID, icon path and Default number.
 */
using System.Security;

public class AvatarConfig
{
	public string ID;

	public string IcoPath;

	public long Default;
}
