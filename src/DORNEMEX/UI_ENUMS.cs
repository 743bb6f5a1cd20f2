/*
 * Generic callback delegate that receives a single value of type T.
 */
namespace DORNEMEX
{
    public delegate void DORNEMEXResourcesCallback<T>(T t);
}
