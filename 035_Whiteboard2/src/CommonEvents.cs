/*
 * Holds event arguments that carry a pan displacement as a WPF Vector, set at construction and
 * writable afterwards.
 */
using System;
using System.Windows;

namespace Whiteboard2
{
    public class CommonEvents
    {
        public class PanEventArgs : EventArgs
        {
            public PanEventArgs(Vector vector)
            {
                Vector = vector;
            }
            public Vector Vector { get; set; }
        }
    }
}
