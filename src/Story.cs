/*
 * Serializable holder for a single boolean story flag.
 */
using System;

[Serializable]
public class Story
{
    public bool FirstFactionMember;
}
