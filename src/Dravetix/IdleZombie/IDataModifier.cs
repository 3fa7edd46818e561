/*
 * Lets an object apply value changes through a modify callback it is given.
 */
using Dravetix.Data;
using System;

namespace Dravetix.IdleZombie
{
    public interface IDataModifier
    {
        void Modify(Action<double, ModifyDataType, AbilityOperation, string> modifyFunc);
    }
}
