using System;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    // Need this delegate because of Obfuscation!
    // Because the DVD version needs to access variables of
    // more than one radar instance. However, while obfuscating the
    // code, the names of the variables in the same class
    // in different instances are replaced with
    // different words, so the DVD version can not
    // access the variable of the radar instance which is stored
    // in a variable defined in the parent form.

    /// <summary>
    /// Defines a method that notifies subscribers that settings have changed
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public delegate void RadarSettingsChangedDelegate(object sender, EventArgs e);
}
