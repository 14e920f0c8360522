/// <summary>
/// Contract for acting on a chosen save: either loading that game or deleting it.
/// </summary>
public interface ISaveLoader
{
    void LoadGame(SaveData save);
    void Delete(SaveData save);
}
