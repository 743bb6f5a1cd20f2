/*
 * Sets how schema ids are filled in when undefined, and declares the validation event handler.
 */
namespace Newtonsoft.Json.Schema
{
    public enum UndefinedSchemaIdHandling
    {
        None = 0,
        UseTypeName = 1,
        UseAssemblyQualifiedName = 2
    }

    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
