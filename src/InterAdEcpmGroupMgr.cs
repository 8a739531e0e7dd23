/*
 * A lazily created, single shared ecpm group manager whose base behaviour is keyed to the instl ad
 * type.
 */
using UnityEngine;

public class InterAdEcpmGroupMgr : EcpmGroupBase
{
	private static InterAdEcpmGroupMgr instance;

	public static InterAdEcpmGroupMgr getInstance()
	{
		if (instance == null)
		{
			instance = new InterAdEcpmGroupMgr();
		}
		return instance;
	}

	protected override string getAdType()
	{
		return EnumClass.AdType.instl.ToString();
	}
}
