// What BufferManager fills in to create one buffer: where it comes from, what it changes and for how long.
public class BufferData
{
    public string ID;
    public int index;
    public string skillID;
    public int skillIndex;
    public Unit owner;
    public Unit applier;
    public string propertyName;
    // Seconds; -1 lasts until removed.
    public float duration;
    public float interval;
    // The BufferState name for a state buffer.
    public string state;
    public int addNum;
    public float addPercent;
}
