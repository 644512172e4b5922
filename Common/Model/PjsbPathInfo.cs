/*
 * Wraps a single path string, which IPJSBStorage.SavePjsbPath takes as input.
 */
namespace Common.Model
{
    public class PjsbPathInfo
    {
        public string path { get; set; }
    }
}
