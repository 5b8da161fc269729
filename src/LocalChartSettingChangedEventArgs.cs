/*
 * Event payload that passes a setting's method name and its new value, in that order, to the
 * publishable base as an object array.
 */
using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Serializable()]
    public class LocalChartSettingChangedEventArgs : PublishableEventArgs
    {
        public LocalChartSettingChangedEventArgs(string methodName, object val)
            : base(new object[] { methodName, val })
        { }
    }
}
