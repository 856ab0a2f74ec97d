using System;
using System.IO;
using System.Reflection;

namespace SharedUtils
{
	class AssemblyInfoHelper
    {
        private readonly Assembly assembly;

        /// <summary>
        /// Rejects a null assembly up front, so every property can use the field without checking
        /// it.
        /// </summary>
        public AssemblyInfoHelper(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            this.assembly = assembly;
        }

        public string ProductTitle
        {
            get 
            {
                // Falls back to the file name without extension from the CodeBase location, so a
                // title-less assembly loaded from .../Server.dll yields Server.
                return this.GetAttributeValue<AssemblyTitleAttribute>(a => a.Title, Path.GetFileNameWithoutExtension(assembly.CodeBase));
            }
        }

        public string Version
        {
            get
            {                 
                Version ver = assembly.GetName().Version;

                // The literal default is used only when the assembly name carries no version.
                if (ver != null)
                {
                    return ver.ToString();
                }

                return "1.0.0.0";
            }
        }


        public string Description
        {
            get
            {
                return this.GetAttributeValue<AssemblyDescriptionAttribute>(a => a.Description);
            }
        }

        public string Product
        {
            get
            {
                return this.GetAttributeValue<AssemblyProductAttribute>(a => a.Product);
            }
        }

        public string Copyright
        {
            get
            {
                return this.GetAttributeValue<AssemblyCopyrightAttribute>(a => a.Copyright);
            }
        }

        public string Company
        {
            get
            {
                return this.GetAttributeValue<AssemblyCompanyAttribute>(a => a.Company);
            }
        }

        protected string GetAttributeValue<TAttr>(Func<TAttr, string> resolveFunc, string defaultResult = null) 
            where TAttr : Attribute
        {
            // Inherited attributes are not searched. If several match, only the first is used, and
            // with none the caller's default (null unless given) comes back.
            object[] results = assembly.GetCustomAttributes(typeof(TAttr), false);
            if (results.Length > 0)
            {
                return resolveFunc((TAttr)results[0]);
            }

            return defaultResult;
        }
    }
}
