/*
 * A string-keyed object dictionary that adds no members of its own.
 */
using System.Collections.Generic;

namespace Calsania.WinRT.Common
{
    public class ObservableDictionary : Dictionary<string, object>
    {
    }
}
