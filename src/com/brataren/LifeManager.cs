/*
 * Declares LifeManager as a ManagerBase subclass with no members.
 */
using UnityEngine;

namespace com.brataren
{
	public class LifeManager : ManagerBase<LifeManager>
	{
	}
}
