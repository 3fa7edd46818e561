// Stand-in for UnityEngine's MissingReferenceException: a member of a destroyed object was read.
using System;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
