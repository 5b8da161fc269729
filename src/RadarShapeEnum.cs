namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Explicit values 0-6 carry order: VrmEbl must stay 0, and TargetDetails (5) outranks Target
    /// (4). A new shape shifts priorities wherever these numbers are compared.
    /// </summary>
    public enum RadarShapeEnum : byte
    {
        /// <summary>
        /// Represents a Vrm EBL instance.
        /// </summary>
        VrmEbl = 0, // vrm ebl must be the first one in enum, because of rendering efficiency

        /// <summary>
        /// Represents a SafeZone instance.
        /// </summary>
        SafeZone = 1,

        /// <summary>
        /// Represents a Guardzone instance.
        /// </summary>
        GuardZone1 = 2,

        /// <summary>
        /// Represents a Guardzone 2 instance.
        /// </summary>
        GuardZone2 = 3,

        /// <summary>
        /// Represents a Target instance.
        /// </summary>
        Target = 4,

        /// <summary>
        /// Represents a TargetDetails instance.
        /// This is almost the same with another enum value "Target", except its priority is higher.
        /// </summary>
        TargetDetails = 5,


        /// <summary>
        /// Select node.
        /// </summary>
        None = 6

    }
}
