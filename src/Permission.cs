using System;

/// <summary>
/// A skill or building plan; permissions are equal by id and type.
/// </summary>
[Serializable]
public class Permission
{
    public enum Type
    {
        SKILL,
        BUILDING
    }

    public string id;
    public Type type;
    /// <summary>
    /// Rewards are offered in rising sort order; sort 0 plans and skills are held from the start.
    /// </summary>
    public int sort;
    public bool Generatable;

    public Permission(string id)
    {
        this.id = id;
    }

    public override bool Equals(object obj)
    {
        return obj is Permission permission && id == permission.id && type == permission.type;
    }

    public override int GetHashCode()
    {
        return (id == null ? 0 : id.GetHashCode()) * 31 + (int)type;
    }
}
