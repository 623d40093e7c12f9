// Stand-in for iTween 2.0 (as Landenor.Helpers.iTween): MoveTo/RotateTo tweens run by a component on the target.
using System;
using System.Collections;
using UnityEngine;

namespace Landenor.Helpers
{
    public class iTween : MonoBehaviour
    {
        public enum EaseType
        {
            easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
            easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
            easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
            easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
            easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
            easeInElastic, easeOutElastic, easeInOutElastic, punch
        }

        public string type;
        public EaseType easeType = EaseType.easeOutExpo;
        public float time = 1f;
        public float delay;
        public bool isRunning;
        public bool isPaused;

        Hashtable _args;
        bool _isLocal;
        float _runningTime;
        Vector3[] _path;
        float[] _lengths;
        Vector3 _fromEuler, _toEuler;

        public static Hashtable Hash(params object[] args)
        {
            Hashtable hashTable = new Hashtable(args.Length / 2);
            if (args.Length % 2 != 0)
            {
                Debug.LogError("Tween Error: Hash requires an even number of arguments!");
                return null;
            }
            for (int i = 0; i < args.Length - 1; i += 2)
            {
                hashTable.Add(args[i], args[i + 1]);
            }
            return hashTable;
        }

        public static void MoveTo(GameObject target, Hashtable args)
        {
            Launch(target, args, "move");
        }

        public static void RotateTo(GameObject target, Hashtable args)
        {
            Launch(target, args, "rotate");
        }

        public static void Pause(GameObject target)
        {
            foreach (iTween item in target.GetComponents<iTween>())
            {
                item.isPaused = true;
                item.enabled = false;
            }
        }

        public static void Resume(GameObject target)
        {
            foreach (iTween item in target.GetComponents<iTween>())
            {
                item.isPaused = false;
                item.enabled = true;
            }
        }

        static void Launch(GameObject target, Hashtable args, string type)
        {
            Hashtable clean = new Hashtable(args.Count);
            foreach (DictionaryEntry item in args)
            {
                object value = item.Value is int ? (float)(int)item.Value : item.Value is double ? (float)(double)item.Value : item.Value;
                clean[item.Key.ToString().ToLower()] = value;
            }
            // Any argument not read in this class is ignored here, such as looptype, onstart,
            // onupdate, looktarget and axis, which iTween itself honours.
            iTween tween = target.AddComponent<iTween>();
            tween.type = type;
            tween._args = clean;
            tween._isLocal = clean.Contains("islocal") && (bool)clean["islocal"];
            tween.time = clean.Contains("time") ? (float)clean["time"] : 1f;
            tween.delay = clean.Contains("delay") ? (float)clean["delay"] : 0f;
            if (clean.Contains("easetype"))
            {
                object ease = clean["easetype"];
                tween.easeType = ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
            }
        }

        Vector3 position
        {
            get { return _isLocal ? transform.localPosition : transform.position; }
            set
            {
                if (_isLocal)
                {
                    transform.localPosition = value;
                }
                else
                {
                    transform.position = value;
                }
            }
        }

        void TweenStart()
        {
            foreach (iTween item in GetComponents<iTween>())
            {
                if (item != this && item.isRunning && item.type == type)
                {
                    Destroy(item);
                }
            }
            isRunning = true;
            float distance;
            if (type == "move")
            {
                Vector3 start = position;
                if (_args.Contains("path"))
                {
                    // The path must be a Vector3 array here; iTween also takes an array of
                    // Transforms, which makes this cast throw.
                    Vector3[] supplied = (Vector3[])_args["path"];
                    bool moveToPath = !_args.Contains("movetopath") || (bool)_args["movetopath"];
                    bool plotStart = moveToPath && start != supplied[0];
                    _path = new Vector3[supplied.Length + (plotStart ? 1 : 0)];
                    _path[0] = start;
                    supplied.CopyTo(_path, plotStart ? 1 : 0);
                }
                else
                {
                    // position must be a Vector3 here; iTween also accepts a Transform, which
                    // throws on this cast, and separate x, y and z values, which are not read.
                    _path = new Vector3[] { start, (Vector3)_args["position"] };
                }
                _lengths = new float[_path.Length];
                for (int i = 1; i < _path.Length; i++)
                {
                    _lengths[i] = _lengths[i - 1] + Vector3.Distance(_path[i - 1], _path[i]);
                }
                distance = _lengths[_path.Length - 1];
            }
            else
            {
                _fromEuler = _isLocal ? transform.localEulerAngles : transform.eulerAngles;
                // rotation must be a Vector3 here; iTween also accepts a Transform, which throws
                // on this cast, and separate x, y and z values, which are not read.
                Vector3 to = (Vector3)_args["rotation"];
                _toEuler = new Vector3(_fromEuler.x + Mathf.DeltaAngle(_fromEuler.x, to.x), _fromEuler.y + Mathf.DeltaAngle(_fromEuler.y, to.y), _fromEuler.z + Mathf.DeltaAngle(_fromEuler.z, to.z));
                distance = Vector3.Distance(_fromEuler, _toEuler);
            }
            if (_args.Contains("speed"))
            {
                time = distance / (float)_args["speed"];
            }
        }

        void Update()
        {
            if (!isRunning)
            {
                delay -= Time.deltaTime;
                if (delay > 0f)
                {
                    return;
                }
                TweenStart();
            }
            else
            {
                _runningTime += Time.deltaTime;
            }
            float percentage = time > 0f ? Mathf.Clamp01(_runningTime / time) : 1f;
            Apply(percentage);
            if (percentage >= 1f)
            {
                isRunning = false;
                Destroy(this);
                if (_args.Contains("oncomplete"))
                {
                    GameObject target = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
                    if (_args.Contains("oncompleteparams"))
                    {
                        target.SendMessage((string)_args["oncomplete"], _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        target.SendMessage((string)_args["oncomplete"], SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        void Apply(float percentage)
        {
            float eased = percentage >= 1f ? 1f : Ease(easeType, percentage);
            if (type == "rotate")
            {
                Quaternion rotation = Quaternion.Euler(_fromEuler + (_toEuler - _fromEuler) * eased);
                if (_isLocal)
                {
                    transform.localRotation = rotation;
                }
                else
                {
                    transform.rotation = rotation;
                }
                return;
            }
            // The object moves along straight segments between the path points; iTween moves along
            // a Catmull-Rom curve through them, so curved paths come out with corners here.
            position = PointOnPath(eased);
            if (_args.Contains("orienttopath") && (bool)_args["orienttopath"])
            {
                // The look-ahead is fixed at 0.05 of the tween's progress here; iTween takes it
                // from a lookahead argument.
                Vector3 direction = PointOnPath(Ease(easeType, Mathf.Min(1f, percentage + 0.05f))) - position;
                if (_isLocal && transform.parent != null)
                {
                    direction = transform.parent.TransformDirection(direction);
                }
                if (direction.sqrMagnitude > 1E-08f)
                {
                    float lookTime = _args.Contains("looktime") ? (float)_args["looktime"] * 0.05f : 0.05f;
                    Quaternion look = Quaternion.LookRotation(direction, Vector3.up);
                    transform.rotation = lookTime > 0f ? Quaternion.Slerp(transform.rotation, look, Time.deltaTime / lookTime) : look;
                }
            }
        }

        // A point on the polyline, by the fraction t of its length.
        Vector3 PointOnPath(float t)
        {
            int last = _path.Length - 1;
            float length = _lengths[last], d = t * length;
            if (length <= 0f || t <= 0f)
            {
                return t <= 0f ? _path[0] : _path[last];
            }
            for (int i = 1; i <= last; i++)
            {
                if (d <= _lengths[i] || i == last)
                {
                    float segment = _lengths[i] - _lengths[i - 1];
                    return segment > 0f ? _path[i - 1] + (_path[i] - _path[i - 1]) * ((d - _lengths[i - 1]) / segment) : _path[i];
                }
            }
            return _path[last];
        }

        static float Ease(EaseType ease, float t)
        {
            const float s = 1.70158f, s2 = 1.70158f * 1.525f;
            switch (ease)
            {
                case EaseType.easeInQuad: return t * t;
                case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
                case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(2f - 2f * t, 2f) / 2f;
                case EaseType.easeInCubic: return t * t * t;
                case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
                case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 3f) / 2f;
                case EaseType.easeInQuart: return Mathf.Pow(t, 4f);
                case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
                case EaseType.easeInOutQuart: return t < 0.5f ? 8f * Mathf.Pow(t, 4f) : 1f - Mathf.Pow(2f - 2f * t, 4f) / 2f;
                case EaseType.easeInQuint: return Mathf.Pow(t, 5f);
                case EaseType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
                case EaseType.easeInOutQuint: return t < 0.5f ? 16f * Mathf.Pow(t, 5f) : 1f - Mathf.Pow(2f - 2f * t, 5f) / 2f;
                case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case EaseType.easeInOutSine: return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
                case EaseType.easeInExpo: return Mathf.Pow(2f, 10f * (t - 1f));
                case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
                case EaseType.easeInOutExpo: return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
                case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case EaseType.easeInOutCirc: return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(2f - 2f * t, 2f)) + 1f) / 2f;
                case EaseType.spring: return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
                case EaseType.easeInBounce: return 1f - Bounce(1f - t);
                case EaseType.easeOutBounce: return Bounce(t);
                case EaseType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
                case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
                case EaseType.easeOutBack: return 1f + (t - 1f) * (t - 1f) * ((s + 1f) * (t - 1f) + s);
                case EaseType.easeInOutBack: return t < 0.5f ? 2f * t * t * ((s2 + 1f) * 2f * t - s2) : 1f + 2f * (t - 1f) * (t - 1f) * ((s2 + 1f) * (2f * t - 2f) + s2);
                case EaseType.easeInElastic: return t <= 0f ? 0f : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
                case EaseType.easeOutElastic: return t <= 0f ? 0f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
                case EaseType.easeInOutElastic:
                    return t <= 0f ? 0f : t < 0.5f ? -0.5f * Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((2f * t - 1.1125f) * 2f * Mathf.PI / 0.45f)
                        : 0.5f * Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((2f * t - 1.1125f) * 2f * Mathf.PI / 0.45f) + 1f;
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
