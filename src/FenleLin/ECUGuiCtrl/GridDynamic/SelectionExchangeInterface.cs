/*
 * Lets controls mirror one another's selection and colors: events raised by one control are
 * applied by the others through the matching methods.
 */
using System;

namespace FenleLin.ECUGuiCtrl.GridDynamic
{
    internal interface SelectionExchangeInterface
    {
        void SetSelectionFromOtherControl(ExchangeSelectionArea selectionArea);
        void ColorUpdateFromOtherControl();

        event EventHandler<ExchangeSelectionAreaEventArgs> SelectionChangedEventForOtherControls;
        event EventHandler<EventArgs> ColorChangedForOtherControls;
    }
}
