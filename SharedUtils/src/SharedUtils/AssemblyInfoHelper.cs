using System;
using System.IO;
using System.Reflection;

namespace SharedUtils
{
    class AssemblyInfoHelper
    {
        private readonly Assembly assembly;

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
                // With no AssemblyTitleAttribute, the title becomes the CodeBase file name without
                // its extension, so a CodeBase ending in "Tool.exe" gives "Tool".
                return GetAttributeValue<AssemblyTitleAttribute>(a => (a.Title), Path.GetFileNameWithoutExtension(assembly.CodeBase));
            }
        }

        public string Version
        {
            get
            {
                Version resultadoVersao = assembly.GetName().Version;

                return resultadoVersao != null ? resultadoVersao.ToString() : "1.0.0.0";
            }
        }

        public string Description
        {
            get
            {
                return GetAttributeValue<AssemblyDescriptionAttribute>(a => a.Description);
            }
        }

        public string Product
        {
            get
            {
                return GetAttributeValue<AssemblyProductAttribute>(a => a.Product);
            }
        }

        public string Copyright
        {
            get
            {
                return GetAttributeValue<AssemblyCopyrightAttribute>(a => a.Copyright);
            }

        }

        public string Company
        {
            get
            {
                return GetAttributeValue<AssemblyCompanyAttribute>(a => a.Company);
            }

        }

        protected string GetAttributeValue<TAttr>(Func<TAttr, string> resolveFunc, string defaultResult = null) where TAttr : Attribute
        {
            // Passing false limits the lookup to attributes declared on the assembly itself, and
            // if several match only the first is read.
            object[] attributes = assembly.GetCustomAttributes(typeof(TAttr), false);

            if (attributes.Length > 0)
            {
                return resolveFunc((TAttr)attributes[0]);
            }
            else
            {
                return defaultResult;
            }
        }
    }
}
