/*
 * Replaces sprites in the current level with sprites from an asset bundle when the scene starts.
 * Each SpritesReference pairs a scene object with an index into the bundle's sprite array.
 * LoadAssetBundles first unloads any bundle AssetsController kept from an earlier local level. It
 * then either loads this level's bundle from the APK or reuses the bundle AssetsController already
 * loaded, and assigns the sprites.
 */
using System;
using System.Collections.Generic;
using Anima2D;
using UnityEngine;

public class BundleImporter : MonoBehaviour {

    [Serializable]
    public class SpritesReference {
        public GameObject objectRef;
        /// <summary>
        /// Index into the array returned by LoadAllAssets&lt;Sprite&gt;, so it depends on that
        /// array's order for the bundle.
        /// </summary>
        public int bundleSpriteId;

    }

    public GameObject[] hiddenObjectsInThisGame;
    public List<SpritesReference> spriteReferences = new List<SpritesReference>();
    Sprite[] bundleSprites;

    void OnValidate() {
        //filter samo igricu
        if(string.IsNullOrEmpty(gameObject.scene.name)) {
            return;
        }

        if(hiddenObjectsInThisGame.Length <= 0) {
            return;
        }

        foreach(GameObject item in hiddenObjectsInThisGame) {
        }

        if(spriteReferences.Count <= 0) {
            return;
        }

        foreach(SpritesReference spriteReference in spriteReferences) {
        }

        Transform transform = gameObject.transform.GetChild(0);
    }

    // Use this for initialization
    void Start() {
        LoadAssetBundles();

        System.GC.Collect();
    }

    void LoadAssetBundles() {

        if(AssetsController.Instance.bundleForLocalScenes != null) {
            // Unload(true) also destroys every asset loaded from that bundle, including sprites
            // still shown from it.
            AssetsController.Instance.bundleForLocalScenes.Unload(true);
        }

        if(GeneralSettings.currentLevel < 10) {
            // Two levels share each bundle: levels 0 and 1 load "Level 1.unity3d", level 3 gives
            // 3/2+1 = 2, and level 9 gives "Level 5". The jar:file path with !/assets/ reads from
            // inside the Android APK.
            AssetsController.Instance.bundleForLocalScenes = AssetBundle.LoadFromFile("jar:file://" + Application.dataPath + "!/assets/Level " + (GeneralSettings.currentLevel / 2 + 1) + ".unity3d");
            bundleSprites = AssetsController.Instance.bundleForLocalScenes.LoadAllAssets<Sprite>();
        } else {
            // Levels 10 and up take sprites from the bundle that AssetsController's load request
            // holds, so that request must be complete by Start.
            bundleSprites = AssetsController.Instance.sceneBundleLoadRequest.assetBundle.LoadAllAssets<Sprite>();
        }

        foreach(SpritesReference spriteReference in spriteReferences) {
            // An object without a SpriteRenderer must carry an Anima2D SpriteMeshInstance; the
            // sprite of its mesh is replaced instead.
            if(spriteReference.objectRef.GetComponent<SpriteRenderer>()) {
                spriteReference.objectRef.GetComponent<SpriteRenderer>().sprite = bundleSprites[spriteReference.bundleSpriteId];
            } else {
                spriteReference.objectRef.GetComponent<SpriteMeshInstance>().spriteMesh.sprite = bundleSprites[spriteReference.bundleSpriteId];
            }
        }
    }
}
