/*
 * Delegate type for handlers that take a sender and plain EventArgs.
 */
using System;

namespace CaltaVex
{
    public delegate void AutoFormGeneratorGUIUpdated(object sender, EventArgs e);
}
