// Gives the references a scene leaves unassigned blank objects, as a scene's objects would: a
// script of the game is linked to the one in the scenes, anything else gets a blank child or asset.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Blank
{
    /// <summary>
    /// Walks every component under each root, inactive ones too, and fills only MonoBehaviours
    /// whose namespace does not begin with "UnityEngine". A type with no namespace counts as "" and
    /// so is filled.
    /// </summary>
    public static void Fill(params GameObject[] roots)
    {
        foreach (var root in roots)
            foreach (var c in root.GetComponentsInChildren<Component>(true))
                if (c is MonoBehaviour && !(c.GetType().Namespace ?? "").StartsWith("UnityEngine")) FillComponent(c);
    }

    static void FillComponent(Component c)
    {
        // Climbs from the concrete type up to MonoBehaviour, stopping before it. DeclaredOnly
        // makes each level list only its own fields, so private fields of base classes are reached
        // once each.
        for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Keeps only fields the engine would serialize: public or marked SerializeField,
                // and not NonSerialized.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized) continue;
                // Skips fields that are not engine objects, and fields that already hold one. The
                // cast uses Object's bool conversion, so a destroyed object counts as empty and is
                // replaced.
                if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || (UnityEngine.Object)f.GetValue(c)) continue;
                var v = Make(f.FieldType, f.Name, c.transform);
                // Make returns null for abstract asset types or an unmatched game type, and the
                // field is then left empty.
                if (v != null) f.SetValue(c, v);
            }
    }

    static UnityEngine.Object Make(Type type, string name, Transform parent)
    {
        // Types from the game's assembly are linked, not created: first a live object from
        // FindObjectsOfType, else the first matching component among Engine.SceneObjects, else
        // null.
        if (type.Assembly == typeof(GameManager).Assembly)
            return UnityEngine.Object.FindObjectsOfType(type).FirstOrDefault()
                ?? Engine.SceneObjects.SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(type.IsInstanceOfType);
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            // A parent outside a valid scene is a prefab built under Engine.Assets, so the blank
            // child is made there too. Otherwise `using (null)` does nothing.
            using (parent.gameObject.scene.IsValid() ? null : Engine.Assets())
            {
                var go = new GameObject(name, type == typeof(RectTransform) ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
                go.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return go;
                if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
                // The abstract Collider and Renderer cannot be added, so they become a BoxCollider
                // and a MeshRenderer.
                var concrete = type == typeof(Collider) ? typeof(BoxCollider) : type == typeof(Renderer) ? typeof(MeshRenderer) : type;
                return go.AddComponent(concrete);
            }
        }
        if (type.IsAbstract) return null;
        // Any other engine object, such as a material or clip, is made through its constructor,
        // including a non-public one.
        var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
        asset.name = name;
        return asset;
    }
}
