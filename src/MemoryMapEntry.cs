/// <summary>
/// One used block of the dynamic memory area, as DynamicECUMemoryHandler lists it for display:
/// start (relative to the area), size in bytes, and the owner's name. MemoryMapControl reads the
/// same three under the names eca, ecb and ecc.
/// </summary>
public class MemoryMapEntry
{
    public int Start;
    public int Size;
    public string Name;

    public int eca { get { return Start; } }
    public int ecb { get { return Size; } }
    public string ecc { get { return Name; } }
}
