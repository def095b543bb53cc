/*
 * Describes a rectangular cell range, and an active page number, passed between table grids as
 * event arguments. The area keeps Low no greater than High on each axis. The four-int constructor
 * and both position setters swap coordinates when needed, but the single int setters do not.
 * Equality compares the four coordinates, and == and != go through the same Equals with a matching
 * hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleLin.ECUGuiCtrl.GridDynamic
{
    // this class is used soley for transfering the information from one table grid to another
    public class ExchangeSelectionAreaEventArgs : EventArgs
    {
        /// <summary>
        /// ActivePage is not set here and stays 0 until assigned.
        /// </summary>
        public ExchangeSelectionAreaEventArgs(ExchangeSelectionArea area)
        {
            this.Area = area;
        }

        public ExchangeSelectionArea Area { get; set; }
        public int ActivePage { get; set; }
    }

    // this class is used soley for transfering the information from one table grid to another
    public class ExchangeActivePageEventArgs : EventArgs
    {
        public ExchangeActivePageEventArgs(int activePage)
        {
            this.ActivePage = activePage;
        }

        public int ActivePage { get; set; }
    }

    // this class is used soley for transfering the information from one table grid to another
    public class ExchangeSelectionArea : IEquatable<ExchangeSelectionArea>
    {
        public ExchangeSelectionArea(int lowX, int lowY, int highX, int highY)
        {
            this.LowX = lowX;
            this.LowY = lowY;
            this.HighX = highX;
            this.HighY = highY;
            // Example: (lowX 5, lowY 2, highX 1, highY 7) is stored as LowX 1, HighX 5, LowY 2,
            // HighY 7.
            OrderLowToHigh();
        }

        public ExchangeSelectionArea()
        {
            this.LowX = 0;
            this.LowY = 0;
            this.HighX = 0;
            this.HighY = 0;
        }

        /// <summary>
        /// Swaps each axis on its own. Call it after assigning LowX, LowY, HighX or HighY directly,
        /// since those setters do not reorder.
        /// </summary>
        public void OrderLowToHigh()
        {
            if (this.LowX > this.HighX)
            {
                int temp = this.LowX;
                this.LowX = this.HighX;
                this.HighX = temp;
            }

            if (this.LowY > this.HighY)
            {
                int temp = this.LowY;
                this.LowY = this.HighY;
                this.HighY = temp;
            }
        }

        public int LowX { get; set; }
        public int LowY { get; set; }

        public int HighX { get; set; }
        public int HighY { get; set; }

        /// <summary>
        /// SourceGrid.Position takes the row first, so Y maps to Row and X maps to Column.
        /// </summary>
        public SourceGrid.Position LowPosition
        {
            get
            {
                return new SourceGrid.Position(LowY, LowX);
            }
            // Setting one corner can swap it with the other. With Low at (0,0) and High at (3,3),
            // setting LowPosition to row 5, column 5 leaves Low at (3,3) and High at (5,5).
            set
            {
                LowX = value.Column;
                LowY = value.Row;
                OrderLowToHigh();
            }
        }

        public SourceGrid.Position HighPosition
        {
            get
            {
                return new SourceGrid.Position(HighY, HighX);
            }
            set
            {
                HighX = value.Column;
                HighY = value.Row;
                OrderLowToHigh();
            }
        }

        /// <summary>
        /// The cast with as yields null for other types, so those compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as ExchangeSelectionArea);
        }

        public bool Equals(ExchangeSelectionArea other)
        {
            return other != null &&
                   LowX == other.LowX &&
                   LowY == other.LowY &&
                   HighX == other.HighX &&
                   HighY == other.HighY;
        }

        public override int GetHashCode()
        {
            // Combines the same four coordinates that Equals uses, so equal areas hash alike.
            // Changing an area while it is a dictionary key or set member changes its hash.
            int hashCode = 575742542;
            hashCode = hashCode * -1521134295 + LowX.GetHashCode();
            hashCode = hashCode * -1521134295 + LowY.GetHashCode();
            hashCode = hashCode * -1521134295 + HighX.GetHashCode();
            hashCode = hashCode * -1521134295 + HighY.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            return "LowX=" + LowX + ", LowY=" + LowY + ", HighX=" + HighX + ", HighY=" + HighY;
        }

        public static bool operator ==(ExchangeSelectionArea area1, ExchangeSelectionArea area2)
        {
            // EqualityComparer.Default treats two nulls as equal and one null as unequal;
            // otherwise it calls Equals(ExchangeSelectionArea).
            return EqualityComparer<ExchangeSelectionArea>.Default.Equals(area1, area2);
        }

        public static bool operator !=(ExchangeSelectionArea area1, ExchangeSelectionArea area2)
        {
            return !(area1 == area2);
        }
    }
}
