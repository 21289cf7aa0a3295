namespace SollaRo.SitecoreCommon.Data.Items
{
    using System;
    using System.Collections.Generic;

    public class PropertyCollection : Dictionary<string, string>
    {
        /// <summary>
        /// Gets or sets the value of a property, if it exists returns an empty string otherwise
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public new string this[string key]
        {
            get
            {
                if (this.ContainsKey(key))
                {
                    return base[key];
                }
                return "";
            }
            set
            {
                base[key] = value;
            }
        }


        public Guid GetGuidProperty(string key)
        {
            if (!this.ContainsKey(key) || string.IsNullOrEmpty(this[key]))
            {
                return Guid.Empty;
            }


            try
            {
                return new Guid(this[key]);
            }
            catch (Exception)
            {
                return Guid.Empty;
            }
        }
    }
}
