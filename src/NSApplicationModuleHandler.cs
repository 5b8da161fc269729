/*
 * Defines serializable event argument types that pass constructor values to read-only properties.
 * They carry a target object, a position object, a GZ number with its inner, outer, bearing and
 * width values and on flag, or just a GZ number and on flag. Nothing is validated on construction.
 * Handlers read the object-typed values and must cast them themselves.
 */
using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediator;

namespace Torrimex.Navsuite.SharedLocalModules
{
    #region TargetEvenArgs

    /// <summary>
    /// Target is typed object, so handlers must cast it to whatever type the publisher supplied.
    /// </summary>
    [Serializable]
    public class TargetEventArgs : EventArgs
    {
        private object _Target;

        public TargetEventArgs(object target)
        {
            _Target = target;
        }

        public object Target
        {
            get { return _Target; }
        }

    }
    [Serializable]
    public class PositionEventArgs : EventArgs
    {
        private object _Pos;

        public PositionEventArgs(object pos)
        {
            _Pos = pos;
        }

        public object Pos
        {
            get { return _Pos; }
        }
    }
    /// <summary>
    /// The values are stored exactly as given, with no range checks. The parameter order differs
    /// from the assignment order, which has no effect.
    /// </summary>
    [Serializable]
    public class GZChangedEventArgs : EventArgs
    {
        private int _Number;
        private double _Inner;
        private double _Outer;
        private double _Bearing;
        private double _Width;
        private bool _On;

        public GZChangedEventArgs(int number, double inner, double outer, double bearing, double width, bool on)
        {
            _Inner = inner;
            _Outer = outer;
            _Bearing = bearing;
            _Width = width;
            _Number = number;
            _On = on;
        }

        public int Number
        {
            get { return _Number; }
        }

        public double Inner
        {
            get { return _Inner; }
        }

        public double Outer
        {
            get { return _Outer; }
        }

        public double Bearing
        {
            get { return _Bearing; }
        }

        public double Width
        {
            get { return _Width; }
        }
        public bool On
        {
            get { return _On; }
        }
    }

    /// <summary>
    /// Reduced form of GZChangedEventArgs that carries only the number and the on flag, with no
    /// geometry values.
    /// </summary>
    [Serializable]
    public class GZStateChangedEventArgs : EventArgs
    {
        private int _Number;

        private bool _On;

        public GZStateChangedEventArgs(int number, bool on)
        {
            _Number = number;
            _On = on;
        }

        public int Number
        {
            get { return _Number; }
        }

        public bool On
        {
            get { return _On; }
        }
    }

    #endregion
}
