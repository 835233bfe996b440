/*
 * Plain data record for a buff, with six string fields, three long fields and no logic.
 */
using System.Security;

public class BuffConfig
{
	public string ID;

	public string Desc;

	public string Property;

	public string Value;

	public string ValueDelta;

	public string Target;

	public long Interval;

	public long Duration;

	public long DurationDelta;
}
