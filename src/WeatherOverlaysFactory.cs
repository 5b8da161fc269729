using Torrimex.Navsuite.UICanvas;
using System.Reflection;
using System;
using static Torrimex.Navsuite.SharedLocalModules.WeatherCommon;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Weather Overlays Factory class
    /// </summary>
    public class WeatherOverlaysFactory
    {
        /// <summary>
        /// Returns true if the checked type is a WIP  
        /// </summary>
        /// <param name="t">dataType to be checked</param>
        /// <returns>true, false</returns>
        private static bool IsWIP(Type t)
        {
            // Only concrete classes qualify, because CreateInstance cannot construct an abstract
            // type or an interface. The interface is looked up by its simple name.
            if ((t.IsClass == true) && (t.GetInterface("IWeatherOverlayProcessor") != null) && ( t.IsAbstract == false))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Create the processor fron type t and attach it
        /// </summary>
        /// <param name="currentAssebly">current assembly context</param>
        /// <param name="t">type to be checked</param>
        /// <param name="canvas">drawing container</param>
        /// <returns>success or failure</returns>
        private static bool CreateWIPFromType(Assembly currentAssebly, Type t, Canvas canvas)
        {
            // Needs a public instance constructor that takes one Canvas. If there is none,
            // CreateInstance throws instead of returning null. The name is matched ignoring case.
            IWeatherOverlayProcessor processor = currentAssebly.CreateInstance
                (
                    t.ToString(),
                    true,
                    BindingFlags.Public | BindingFlags.Instance,
                    null,
                    new object[] { canvas },
                    null,
                    null
                ) as IWeatherOverlayProcessor;

            if (processor != null)
            {
                // Only a processor that was actually created is handed to the weather handler.
                SharedModuleManager.WeatherHandler.AttachWIP(processor);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Create all, so that we can show all  
        /// </summary>
        /// <param name="canvas">drawing container</param>
        public static void CreateAll(Canvas canvas)
        {
            // Only types in this assembly are scanned. Processors defined in other assemblies are
            // never created.
            Assembly currentAssebly = Assembly.GetExecutingAssembly();
            Type[] currentAssemblyTypes = currentAssebly.GetTypes();
            foreach ( Type t in currentAssemblyTypes)
            {
                if (IsWIP(t))
                {
                    // Every matching type gets its own processor and the result is ignored. A
                    // constructor that throws stops the loop and leaves the earlier processors
                    // attached.
                    CreateWIPFromType(currentAssebly, t, canvas);
                }
            }
        }

        /// <summary>
        /// Create the necessary WIP
        /// </summary>
        /// <param name="canvas">drawing container</param>
        /// <param name="overlay">weather overlay to be processed</param>
        public static bool Create(Canvas canvas, WeatherOverlayEnum overlay)
        {
            Assembly currentAssebly = Assembly.GetExecutingAssembly();
            Type[] currentAssemblyTypes = currentAssebly.GetTypes();
            foreach (Type t in currentAssemblyTypes)
            {
                if (IsWIP(t))
                {
                    // This is a substring match on the type name, so the first type in GetTypes
                    // order whose name contains the enum name wins.
                    if (t.Name.Contains(overlay.ToString()))
                    {
                        return CreateWIPFromType(currentAssebly, t, canvas);
                    }
                }
            }
            // False both when no type matched and when creation failed.
            return false;
        }

        /// <summary>
        /// Destroys the processor
        /// </summary>
        /// <param name="processor">processor to be destroyed</param>
        public static void Destroy(IWeatherOverlayProcessor processor)
        {
            if (processor != null)
            {
                // The processor is detached before it is disposed, so the handler never holds a
                // disposed processor.
                SharedModuleManager.WeatherHandler.DeattachWIP(processor);
                processor.Dispose();
                processor = null;
            }
        }
        
    }
}
