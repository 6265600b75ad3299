/// <summary>
/// Contract for limit items that are saved and restored as integer settings arrays.
/// </summary>
public interface IStateItem
{
    void Restore(int[] settings);
    string GetTypeKey();
    int[] GetSettings();
    bool isOver();
    void use();
}
