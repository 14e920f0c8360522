/*
 * Describes one tutorial or story message: an id, the text shown, which servant delivers it and a
 * StoryMessage flag. Equality and hashing use only the id, so list lookups match steps by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialStep
{
    public enum Servant
    {
        Basic,
        Military,
        Helpfull
    }
    public string id;
    [TextArea]
    public string info;
    public Servant servant = Servant.Basic;
    public bool StoryMessage = true;

    public TutorialStep(string id)
    {
        this.id = id;
    }

    public override bool Equals(object obj)
    {
        return obj is TutorialStep step &&
               id == step.id;
    }

    public override int GetHashCode()
    {
        return 1877310944 + EqualityComparer<string>.Default.GetHashCode(id);
    }
}
