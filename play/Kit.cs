using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// Small helpers for the scene setups: what a scene file or a prefab would hold, written as code. Objects made here are
    /// plain GameObjects with the game's own components (and the engine components the game's code looks up).
    /// </summary>
    public static class Kit
    {
        /// <summary>A new object, under a parent if one is given.</summary>
        public static GameObject Obj(string _name, GameObject _parent = null, bool _active = true)
        {
            // A new GameObject starts active, so the object is only switched off when asked to be.
            var go = new GameObject(_name);
            if (_parent != null)
                go.transform.SetParent(_parent.transform);
            if (!_active)
                go.SetActive(false);
            return go;
        }

        /// <summary>A new object with a tag.</summary>
        public static GameObject Tagged(string _name, string _tag, GameObject _parent = null)
        {
            var go = Obj(_name, _parent);
            go.tag = _tag;
            return go;
        }

        /// <summary>The component T of the object, added when it has none.</summary>
        public static T Comp<T>(this GameObject _go) where T : Component
        {
            T c = _go.GetComponent<T>();
            // The != check is Unity's own null test, so a destroyed component counts as missing
            // and gets a new one; a ?? here would skip that test.
            return c != null ? c : _go.AddComponent<T>();
        }

        /// <summary>An object with one component, and the component.</summary>
        public static T With<T>(string _name, GameObject _parent = null, bool _active = true) where T : Component
        {
            var go = Obj(_name, _parent, _active);
            return go.Comp<T>();
        }

        /// <summary>The child at a path ("a/b/c"), made where it is missing.</summary>
        public static GameObject Child(this GameObject _parent, string _path)
        {
            GameObject cur = _parent;
            // Each segment is looked up among the current object's direct children only. Existing
            // children are reused, so calling this twice with one path gives the same object.
            foreach (string part in _path.Split('/'))
            {
                Transform t = cur.transform.Find(part);
                // From the first missing segment on, every level below is made new.
                cur = t != null ? t.gameObject : Obj(part, cur);
            }
            return cur;
        }

        /// <summary>The child at a path, made where missing, with component T.</summary>
        public static T Child<T>(this GameObject _parent, string _path) where T : Component
        {
            return _parent.Child(_path).Comp<T>();
        }

        /// <summary>Sets a field (public or not, declared on the class or a base) by name.</summary>
        public static void Set(object _target, string _field, object _value)
        {
            // An unknown name throws rather than doing nothing, so a renamed field stops the setup
            // at once.
            FieldInfo f = FindField(_target.GetType(), _field);
            if (f == null)
                throw new MissingFieldException(_target.GetType().Name, _field);
            f.SetValue(_target, _value);
        }

        /// <summary>Reads a field (public or not) by name.</summary>
        public static T Get<T>(object _target, string _field)
        {
            FieldInfo f = FindField(_target.GetType(), _field);
            if (f == null)
                throw new MissingFieldException(_target.GetType().Name, _field);
            // For a value-type field T must be the field's exact type, as the unboxing cast throws
            // otherwise.
            return (T)f.GetValue(_target);
        }

        static FieldInfo FindField(Type _type, string _name)
        {
            // Walks up the bases because a private field declared on a base class is not found
            // from the derived type. The nearest declaration wins, so a field a subclass
            // redeclares hides the base one.
            for (Type t = _type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(_name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public
                                                | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                    return f;
            }
            return null;
        }

        /// <summary>A blank sprite (the stand-in draws nothing) with a name, as the game's code finds icons by name.</summary>
        public static Sprite Sprite(string _name, int _width = 64, int _height = 64)
        {
            return new Sprite(_width, _height) { name = _name };
        }

        /// <summary>A blank audio clip with a name (SoundManager plays clips by name).</summary>
        public static AudioClip Clip(string _name, float _length = 1f)
        {
            return new AudioClip(_length) { name = _name };
        }

        /// <summary>Blank sprites named prefix0, prefix1, ...</summary>
        public static Sprite[] Sprites(string _prefix, int _count)
        {
            var arr = new Sprite[_count];
            for (int i = 0; i < _count; i++)
                arr[i] = Sprite(_prefix + i);
            return arr;
        }

        /// <summary>An object made into a prefab under a Resources path (Resources.Load hands it back).</summary>
        public static GameObject Prefab(string _path, GameObject _go)
        {
            return Engine.RegisterPrefab(_path, _go);
        }

        /// <summary>An object made into an asset without a path (a prefab field set by a setup).</summary>
        public static GameObject Asset(GameObject _go)
        {
            return Engine.MakeAsset(_go);
        }

        /// <summary>A Text under a parent.</summary>
        public static Text Text(GameObject _parent, string _name, string _text = "")
        {
            var t = _parent.Child<Text>(_name);
            t.text = _text;
            return t;
        }

        /// <summary>A Button under a parent, with an Image as Unity's buttons have.</summary>
        public static Button Button(GameObject _parent, string _name, UnityEngine.Events.UnityAction _onClick = null)
        {
            GameObject go = _parent.Child(_name);
            go.Comp<Image>();
            Button b = go.Comp<Button>();
            // A second call with the same name reuses the button and adds another listener, so the
            // handler would run twice.
            if (_onClick != null)
                b.onClick.AddListener(_onClick);
            return b;
        }

        /// <summary>The Image of a new child.</summary>
        public static Image Image(GameObject _parent, string _name)
        {
            return _parent.Child<Image>(_name);
        }

        /// <summary>Several children with component T, named prefix0..prefixN-1.</summary>
        public static T[] Many<T>(GameObject _parent, string _prefix, int _count) where T : Component
        {
            var arr = new T[_count];
            // A count of 0 gives an empty array; a negative one throws when the array is made.
            for (int i = 0; i < _count; i++)
                arr[i] = _parent.Child<T>(_prefix + i);
            return arr;
        }

        /// <summary>Several child objects named prefix0..prefixN-1.</summary>
        public static GameObject[] Objs(GameObject _parent, string _prefix, int _count, bool _active = true)
        {
            var arr = new GameObject[_count];
            for (int i = 0; i < _count; i++)
            {
                arr[i] = _parent.Child(_prefix + i);
                // An existing child with that name is reused, and is switched off too when _active
                // is false.
                if (!_active)
                    arr[i].SetActive(false);
            }
            return arr;
        }
    }
}
