/*
 * Builds a temporary object with a SpriteLibrary and a child holding a SpriteRenderer and
 * SpriteResolver. Awake assigns each serialized library asset to it in turn, then destroys the
 * temporary object along with its child.
 */
using UnityEngine;
using UnityEngine.U2D.Animation;

public class SpriteLibraryWarmup : MonoBehaviour
{
    [SerializeField] private SpriteLibraryAsset[] libraries;

    void Awake()
    {
        var go = new GameObject("SpriteLibraryWarmupTmp");
        var sl = go.AddComponent<SpriteLibrary>();

        var resolverGO = new GameObject("ResolverTmp");
        resolverGO.transform.SetParent(go.transform);
        resolverGO.AddComponent<SpriteRenderer>();
        resolverGO.AddComponent<SpriteResolver>();

        for (int i = 0; i < libraries.Length; i++)
        {
            sl.spriteLibraryAsset = libraries[i];
        }

        Destroy(go);
    }
}
