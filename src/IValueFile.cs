
#region ================ IValueFileProvider ===============
// High level interface to hand out value data in our runtime.
// Abstracts away the precise mechanism how value data is shipped (strings, PValueBank, embeded resources)
internal interface IValueFileProvider
{
    // Throws if not found.
    IValueFile Try(string name);
    /// <summary>
    /// Track info tables are looked up by name apart from general value files.
    /// </summary>
    IValueTable TryTrackInfoTable(string name);
}
#endregion

#region =================== IValueFile ==================
/// <summary>
/// One named value file made of tables that can be found by name or by position.
/// </summary>
internal interface IValueFile
{
    IValueTable Try(string name);
    IValueTable TryByIndex(int idx);
}

#endregion

#region =================== IValueTable ==================
// There are always only values, no associative tables explicitely show in yml, but internal tables during parsing
public interface IValueTable
{
    /// <summary>
    /// Every getter takes a key; HasValue lets callers check for a key before reading it.
    /// </summary>
    string GetName();
    bool HasValue(string key);
    float GetReal(string key);
    int GetInt(string key);
    bool GetBool(string key);
    CalmeNo.Point3D GetPoint3D(string key);
    string GetString(string key);
    /// <summary>
    /// Scaled value for a key at parameter t.
    /// </summary>
    float GetScale(string key, float t);
}
#endregion
