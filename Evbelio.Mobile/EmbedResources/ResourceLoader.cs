/*
 * Reads an embedded manifest resource from this assembly as text and returns an empty string on
 * any failure.
 */
using System.IO;
using System.Reflection;

namespace Evbelio.Mobile.EmbedResources

{
    internal class ResourceLoader
    {
        public string LoadResource(string ResourceName)
        {
            Assembly assembly = typeof(ResourceLoader).GetTypeInfo().Assembly;

            string JsonString = string.Empty;
            try
            {
                // An unknown name makes GetManifestResourceStream return null; the StreamReader
                // constructor then throws, and the catch turns that into an empty string.
                using (var stream = new StreamReader(assembly.GetManifestResourceStream(ResourceName)))
                {
                    JsonString = stream.ReadToEnd();
                }
            }
            catch{}

            return JsonString; 
        }
    }
}
