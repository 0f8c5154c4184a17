/*
 * Achievement list entry; it adds no members to the task item it extends.
 */
using SydaTia.Game;
using UnityEngine;
namespace Ixberex
{
	public class CreditAchieveItemBase : CreditTaskItemBase
	{
	}
}
