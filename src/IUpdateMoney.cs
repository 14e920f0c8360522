/*
 * Extends IEventSystemHandler, so Unity's ExecuteEvents can send UpdateMoney to components that
 * implement it.
 */
using UnityEngine.EventSystems;

public interface IUpdateMoney : IEventSystemHandler
{
    void UpdateMoney();
}
