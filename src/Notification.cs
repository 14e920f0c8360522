/*
 * A serializable message record holding a title, body text and a Type category, all three set
 * together by the constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class Notification
{
    public string title;
    public string text;
    public enum Type
    {
        JustText,
        NewEvent,
        Gold,
        UnitDie,
        GoldSmall,
        WinEvent,
        Success,
        Deal
    }
    public Type type = Type.JustText;

    public Notification(Type type, string title, string text)
    {
        this.type = type;
        this.title = title;
        this.text = text;
    }
}
