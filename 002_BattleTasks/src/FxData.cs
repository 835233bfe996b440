/*
 * A plain holder linking an owner transform, skill id, config and index.
 */
using UnityEngine;

public class FxData
{
	public Transform owner;

	public string skillId;

	public SkillConfig skillConfig;

	public int index;
}
