using System;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Категория устройства
    /// </summary>
    public enum DeviceCategoryType
    {
        Position,
        Heading,
        Depth,
        Speed,
        AIS,
        Radar,
        Sounder,
        Weather
    }

    /// <summary>
    /// Данные устройства, названного пользователем (сохраняются в UserNamedDevices.xml)
    /// </summary>
    [Serializable]
    public class DeviceSaveInfo
    {
        /// <summary>
        /// Parameterless constructor for serialization, which creates the object empty and then
        /// sets each property.
        /// </summary>
        public DeviceSaveInfo()
        {
        }

        public DeviceSaveInfo(DeviceCategoryType cat, int order, string id, string name)
        {
            DeviceCategoryType = cat;
            // Holds the order argument as given, with no range or uniqueness check.
            PrefferedOrder = order;
            DeviceID = id;
            DeviceName = name;
        }

        /// <summary>
        /// Категория устройства
        /// </summary>
        public DeviceCategoryType DeviceCategoryType { get; set; }

        /// <summary>
        /// Приоритет доверия данным
        /// </summary>
        public int PrefferedOrder { get; set; }

        /// <summary>
        /// ID устройства
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// Имя устройства
        /// </summary>
        public string DeviceName { get; set; }
    }
}
