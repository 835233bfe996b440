// Stand-in for the Unity engine's script attributes (inspector and menu markers), for running the game's code outside Unity.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The limits are dropped, unlike Unity, whose RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.Internal
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class DefaultValueAttribute : Attribute
    {
        public DefaultValueAttribute(string value)
        {
        }
    }
}
