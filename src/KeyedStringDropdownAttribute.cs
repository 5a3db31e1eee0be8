using System;
using UnityEngine;

namespace Norvonor.LPEngine
{
    /// <summary>
    /// Editor metadata: shows a string field as a choice among the keys of the given IKeyed type.
    /// </summary>
    public class KeyedStringDropdownAttribute : PropertyAttribute
    {
        private readonly Type _keyedType;
        public Type KeyedType
        {
            get { return _keyedType; }
        }

        public KeyedStringDropdownAttribute(Type keyedType)
        {
            _keyedType = keyedType;
        }
    }
}
