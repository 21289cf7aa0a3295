using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.ProductInfo
{
    public partial class ArrayOfString
    {
        /// <summary>
        /// Appends the strings to the array sent to the product service.
        /// </summary>
        public void AddRange(IEnumerable<string> values)
        {
            this.s = (this.s ?? new string[0]).Concat(values).ToArray();
        }
    }
}
