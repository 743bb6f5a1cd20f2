using UnityEngine;

namespace DORNEMEX
{
}
