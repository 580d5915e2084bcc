/*
 * MonoBehaviour base class whose virtual Clear and AddRowGeneric do nothing unless a derived
 * component overrides them.
 */
using UnityEngine;

namespace GoogleFu
{
    public class GoogleFuComponentBase : MonoBehaviour
    {
        public virtual void Clear()
        {

        }

        public virtual void AddRowGeneric(System.Collections.Generic.List<string> input)
        {

        }
    }
}
