/*
 * Coroutine save transport: initialize, save data under an id, flush, and load by id.
 */
using System.Collections;
using UnityEngine;

namespace DORNEMEX
{
    public interface IMemCardTransport
    {
        IEnumerator Init();
        IEnumerator Save(string save_id, string data);
        IEnumerator FlushSave();
        IEnumerator Load(string save_id);
    }
}
