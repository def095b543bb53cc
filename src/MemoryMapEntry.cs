/// <summary>
/// One used block of the dynamic memory area, as DynamicECUMemoryHandler lists it for display:
/// start (relative to the area), size in bytes, and the owner's name.
/// </summary>
public class MemoryMapEntry
{
    public int Start;
    public int Size;
    public string Name;
}
