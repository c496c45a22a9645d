/*
 * Link target of a document item: an address plus a sub-address within it.
 */
namespace LORBEREL.Common.Dom
{
    public class Hyperlink
    {
        public string Address { get; set; }

        public string SubAddress { get; set; }
    }
}
