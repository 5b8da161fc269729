/*
 * Declares a filter over items of type T that can link to the next filter.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public interface IFilter<T>
    {
        void NextFilter(IFilter<T> next);
        bool Filter(T item);
    }
}
