using System;

/// <summary>
///     Event arguments that carry an item descriptor to listeners
/// </summary>
public sealed class ValueEventArgs : EventArgs
{
    /// <summary>
    /// Set once in the constructor. Handlers get the same descriptor instance that was passed in.
    /// </summary>
    private readonly ItemDescriptor _model;

    /// <summary>
    ///     Constructor to build a ValueEventArgs object
    /// </summary>
    /// <param name="model">item data</param>
    public ValueEventArgs(ItemDescriptor model)
    {
        _model = model;
    }

    /// <summary>
    ///     Getter for the item used
    /// </summary>
    /// <returns>the item descriptor</returns>
    public ItemDescriptor GetSetting()
    {
        return _model; // Expose model for handler
    }
}
