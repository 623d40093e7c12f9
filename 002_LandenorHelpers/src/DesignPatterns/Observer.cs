/*
 * Gives ObserverSubject<T> a concrete, [Serializable] subclass for each common Unity value type:
 * bool, int, float, string, Color, object references, LayerMask, enums, Vector2, Vector3, Rect,
 * AnimationCurve, Bounds and Gradient. None of these classes adds state or behaviour. Each one
 * fixes the type argument and forwards its constructors to the base, so fields can be declared
 * with a closed type name instead of the generic form. Apart from the integer variant, every class
 * has exactly two constructors: one takes the initial value and the other also takes a sender
 * object.
 */
using System;
using UnityEngine;

namespace Landenor.Helpers.DesignPatterns
{
    // Convinient types
    [Serializable]
    public class ObserverSubjectBool : ObserverSubject<bool>
    {
        public ObserverSubjectBool(bool val) : base(val)
        {
        }

        /// <summary>
        /// The sender overloads pass the extra object straight to the base constructor. Nothing
        /// here inspects it, so any value, including null, goes through unchanged.
        /// </summary>
        public ObserverSubjectBool(object sender, bool val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectInteger : ObserverSubject<int>
    {
        /// <summary>
        /// This is the only parameterless constructor among these types, so an integer subject can
        /// be created without an initial value. It relies on the base class having a parameterless
        /// constructor.
        /// </summary>
        public ObserverSubjectInteger()
        {
        }

        public ObserverSubjectInteger(int val) : base(val)
        {
        }

        public ObserverSubjectInteger(object sender, int val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectFloat : ObserverSubject<float>
    {
        public ObserverSubjectFloat(float val) : base(val)
        {
        }

        public ObserverSubjectFloat(object sender, float val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectString : ObserverSubject<string>
    {
        public ObserverSubjectString(string val) : base(val)
        {
        }

        public ObserverSubjectString(object sender, string val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectColor : ObserverSubject<Color>
    {
        public ObserverSubjectColor(Color val) : base(val)
        {
        }

        public ObserverSubjectColor(object sender, Color val) : base(sender, val)
        {
        }
    }

    /// <summary>
    /// The base type argument is UnityEngine.Object rather than TObject. TObject therefore only
    /// restricts what the constructors accept, and the subject's value is exposed as
    /// UnityEngine.Object, not as TObject.
    /// </summary>
    [Serializable]
    public class ObserverSubjectObjectReference<TObject> : ObserverSubject<UnityEngine.Object> where TObject : UnityEngine.Object
    {
        public ObserverSubjectObjectReference(TObject val) : base(val)
        {
        }

        public ObserverSubjectObjectReference(object sender, TObject val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectLayerMask : ObserverSubject<LayerMask>
    {
        public ObserverSubjectLayerMask(LayerMask val) : base(val)
        {
        }

        public ObserverSubjectLayerMask(object sender, LayerMask val) : base(sender, val)
        {
        }
    }

    /// <summary>
    /// The struct, IConvertible constraint admits every enum type. It also admits other convertible
    /// structs such as int or double, so on its own it does not limit TEnum to enums.
    /// </summary>
    [Serializable]
    public class ObserverSubjectEnum<TEnum> : ObserverSubject<TEnum> where TEnum : struct, IConvertible
    {
        public ObserverSubjectEnum(TEnum val) : base(val)
        {
        }

        public ObserverSubjectEnum(object sender, TEnum val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectVector2 : ObserverSubject<Vector2>
    {
        public ObserverSubjectVector2(Vector2 val) : base(val)
        {
        }

        public ObserverSubjectVector2(object sender, Vector2 val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectVector3 : ObserverSubject<Vector3>
    {
        public ObserverSubjectVector3(Vector3 val) : base(val)
        {
        }

        public ObserverSubjectVector3(object sender, Vector3 val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectRect : ObserverSubject<Rect>
    {
        public ObserverSubjectRect(Rect val) : base(val)
        {
        }

        public ObserverSubjectRect(object sender, Rect val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectAnimationCurve : ObserverSubject<AnimationCurve>
    {
        public ObserverSubjectAnimationCurve(AnimationCurve val) : base(val)
        {
        }

        public ObserverSubjectAnimationCurve(object sender, AnimationCurve val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectBounds : ObserverSubject<Bounds>
    {
        public ObserverSubjectBounds(Bounds val) : base(val)
        {
        }

        public ObserverSubjectBounds(object sender, Bounds val) : base(sender, val)
        {
        }
    }

    [Serializable]
    public class ObserverSubjectGradient : ObserverSubject<Gradient>
    {
        public ObserverSubjectGradient(Gradient val) : base(val)
        {
        }

        public ObserverSubjectGradient(object sender, Gradient val) : base(sender, val)
        {
        }
    }
}
