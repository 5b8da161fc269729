/*
 * Keeps user-assigned names and preferred orders for devices in a hashtable keyed by category name
 * plus device ID, and persists them as an XML array of DeviceSaveInfo in the user data directory.
 * Initialize must run first because it creates the table, then loads the file. Each change method
 * updates the table and rewrites the whole file straight away, and ShutDown writes it once more.
 * Lookups return null or an empty array when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.EventMediatorPublishableEvents;

using Torrimex.Navsuite.SerializationUtility;
using System.Linq;
using System.Collections;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class UserNamedDevicesHandler : SharedModule
    {
        /// <summary>
        /// Values are DeviceSaveInfo. Keys are cat.ToString() immediately followed by the ID with
        /// no separator, and every method builds them the same way.
        /// </summary>
        private Hashtable _Devices;

        private static string GetFilePath()
        {
            // The file name is fixed; only the directory depends on the current schema.
            string fileName = "UserNamedDevices.xml"; ;

            string dir = DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.User);

            return Path.Combine(dir, fileName);
        }

        public bool Load()
        {
            try
            {
                string path = GetFilePath();

                // A null or empty result yields false. An exception, including a duplicate key
                // from Add below, also yields false, and entries added before the failure stay in
                // the table.
                DeviceSaveInfo[] arr = SerializationUtility.SerializationUtility.XmlFile2Obj<DeviceSaveInfo[]>(path);
                if (arr == null || arr.Length == 0)
                    return false;

                foreach (DeviceSaveInfo inf in arr)
                {
                    string id = inf.DeviceCategoryType.ToString() + inf.DeviceID;

                    _Devices.Add(id, inf);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Save()
        {
            // An empty table is never written, so an existing file is left as it was rather than
            // replaced by an empty array.
            if (_Devices.Count == 0)
                return;

            string path = GetFilePath();

            // Copies the hashtable values into a typed array whose order follows hashtable
            // enumeration, not insertion.
            SerializationUtility.SerializationUtility.Obj2XmlFile((DeviceSaveInfo[])new ArrayList(_Devices.Values).ToArray(typeof(DeviceSaveInfo)), path);
        }

        /// <summary>
        /// Получить данные по устройству
        /// </summary>
        /// <param name="id">ID устройства</param>
        /// <returns></returns>
        public DeviceSaveInfo GetDevice(DeviceCategoryType cat, string id)
        {
            string keyId = cat.ToString() + id;
            // Contains tests keys, so an unknown category and ID pair returns null.
            if (!_Devices.Contains(keyId))
                return null;
            return (DeviceSaveInfo)_Devices[keyId];
        }

        /// <summary>
        /// Получить количество сохранных устройств
        /// </summary>
        public int DevicesCount
        {
            get { return _Devices.Count; }
        }

        /// <summary>
        /// Получить количество устройств по категории
        /// </summary>
        /// <returns></returns>
        public int GetDevicesByCategoryCount(DeviceCategoryType cat)
        {
            // Builds the full filtered array just to read its length.
            return GetDevicesByCategory(cat).Length;
        }

        /// <summary>
        /// Получить список сохраненных устройств по категории
        /// </summary>
        /// <param name="cat"></param>
        /// <returns></returns>
        public DeviceSaveInfo[] GetDevicesByCategory(DeviceCategoryType cat)
        {
            lock (_Devices)
            {
                List<DeviceSaveInfo> ld = new List<DeviceSaveInfo>();
                // Scans every entry, so the cost grows with the whole table rather than with one
                // category.
                foreach (string key in _Devices.Keys)
                {
                    DeviceSaveInfo info = (DeviceSaveInfo)_Devices[key];
                    if (info.DeviceCategoryType == cat)
                        ld.Add(info);
                }

                return ld.ToArray();

            }
        }

        /// <summary>
        /// Переименовать устройство
        /// </summary>
        /// <param name="id">ID устройства</param>
        /// <param name="name">Новое имя</param>
        /// <returns></returns>
        public bool ChangeDeviceName(DeviceCategoryType cat, string id, string name)
        {
            lock (_Devices)
            {
                // The key must already exist. The stored object is changed in place and the whole
                // file is rewritten, and the method returns true whenever it does not throw.
                string keyid = cat.ToString() + id;
                ((DeviceSaveInfo)_Devices[keyid]).DeviceName = name;
                Save();
            }

            return true;
        }

        /// <summary>
        /// Изменить приоритет устройства
        /// </summary>
        /// <param name="id">ID устройства</param>
        /// <param name="order">Приоритет доверия данным</param>
        /// <returns></returns>
        public bool ChangeDevicePrefferedOrder(DeviceCategoryType cat, string id, int order)
        {
            lock (_Devices)
            {
                // Same precondition and save behaviour as ChangeDeviceName.
                string keyid = cat.ToString() + id;
                ((DeviceSaveInfo)_Devices[keyid]).PrefferedOrder = order;
                Save();
            }

            return true;
        }

        /// <summary>
        /// Обновить параметры устройства
        /// </summary>
        /// <param name="cat"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool UpdateDevice(DeviceCategoryType cat, string id, string name, int order)
        {
            lock (_Devices)
            {
                string keyid = cat.ToString() + id;
                DeviceSaveInfo info = new DeviceSaveInfo(cat, order, id, name);
                // The indexer inserts or replaces, so unlike Load's Add it never fails on an
                // existing key; any previous entry is discarded rather than merged.
                _Devices[keyid] = info;
                Save();
            }

            return true;
        }




        #region SharedModule Members

        /// <summary>
        /// Init module
        /// </summary>
        /// <returns></returns>
        public override bool Initialize()
        {
            _Devices = new Hashtable();
            // The result of Load is ignored, so a missing or unreadable file leaves an empty table
            // and initialization still succeeds.
            Load();
            EventMediator.EventMediatorFacade.Subscribe(this);
            return true;
        }

        /// <summary>
        /// Shutdown module
        /// </summary>
        public override void ShutDown()
        {
            // Writes the table before unsubscribing; an empty table leaves the file untouched,
            // since Save skips it.
            Save();
            EventMediator.EventMediatorFacade.Unsubscribe(this);
        }

        /// <summary>
        /// Handle master-slave
        /// </summary>
        public override void HandleMasterStartingLocally() { }

        /// <summary>
        /// Handle master-slave
        /// </summary>
        public override void HandleMasterAvailable() { }

        /// <summary>
        /// Handle master-slave
        /// </summary>
        public override void HandleMasterUnavailable() { }

        #endregion


    }
}
