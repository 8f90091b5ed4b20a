/*
 * Fades a prefab's renderers to transparent over several frames and switches off its particle
 * effects near the end. StartFadeOut sets the shared fading flag and starts a coroutine. Once per
 * frame, that coroutine eases the alpha of every SpriteRenderer, Anima2D SpriteMeshInstance,
 * MeshRenderer and SkinnedMeshRenderer under this object toward zero. The per-type methods call
 * DisableParticles once alpha is at or below 0.2, and clear fading, which ends the coroutine, once
 * it is at or below 0.02.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Anima2D;
using System.Linq;
using System;

public class FadeOutScript : MonoBehaviour {
    bool fading = false;
    float fadeSpeed = 2f;

    public void StartFadeOut() {
        fading = true;

        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut() {
        // The component list is taken once, so children added after the fade starts are not faded.
        Component[] components = transform.GetComponentsInChildren<Component>();

        while(fading) {
            // Yielding first means the first fade step runs on the next frame.
            yield return null;
            //ako je uključen FadeOut

            foreach(Component comp in components) {
                // The first component to drop to 0.02 clears fading for all of them; the rest
                // finish this pass and stay at whatever alpha they reached.
                if(comp is SpriteRenderer)
                    FadeOutSprite(comp);
                else if(comp is SpriteMeshInstance)
                    FadeOutSpriteMeshInstance(comp);

                if(comp is MeshRenderer)
                    FadeOutMeshRenderer(comp);

                if(comp is SkinnedMeshRenderer)
                    FadeOutSkinnedMeshRenderer(comp);
            }
        }
    }

    void FadeOutSprite(Component c) {
        SpriteRenderer spriteToFadeOut = c.GetComponent<SpriteRenderer>();

        // Shaders with a _Color property are faded through the renderer's own material instance,
        // others through the renderer's color.
        if(spriteToFadeOut.material.HasProperty("_Color")) {
            Color matColor = spriteToFadeOut.material.color;
            // Lerp toward 0 by deltaTime*2: at 60 fps that is about 0.033, so alpha 1.0 becomes
            // 0.967, then 0.935, shrinking by a smaller amount as it nears zero. The checks below
            // read the alpha from before this step.
            spriteToFadeOut.material.color = new Color(matColor.r, matColor.g, matColor.b, Mathf.Lerp(matColor.a, 0, Time.deltaTime * fadeSpeed));

            // This runs on every frame from 0.2 down, not just once.
            if(matColor.a <= 0.2f)
                DisableParticles();

            if(matColor.a <= 0.02f) {
                // Snaps to exactly 0 so the object ends fully transparent.
                spriteToFadeOut.material.color = new Color(matColor.r, matColor.g, matColor.b, 0);
                fading = false;
            }
        } else {
            Color alfaColor = spriteToFadeOut.color;
            spriteToFadeOut.color = new Color(alfaColor.r, alfaColor.g, alfaColor.b, Mathf.Lerp(alfaColor.a, 0, Time.deltaTime * fadeSpeed));

            if(alfaColor.a <= 0.2f)
                DisableParticles();

            if(alfaColor.a <= 0.02f) {
                spriteToFadeOut.color = new Color(alfaColor.r, alfaColor.g, alfaColor.b, 0);
                fading = false;
            }
        }
    }

    void FadeOutSpriteMeshInstance(Component c) {
        SpriteMeshInstance spriteMeshToFadeOut = c.GetComponent<SpriteMeshInstance>();

        Color spriteColor = spriteMeshToFadeOut.color;
        spriteMeshToFadeOut.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, Mathf.Lerp(spriteColor.a, 0, Time.deltaTime * fadeSpeed));
        if(spriteColor.a <= 0.2f)
            DisableParticles();
        if(spriteColor.a <= 0.02f) {
            spriteMeshToFadeOut.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, 0);
            fading = false;
        }
    }

    void FadeOutMeshRenderer(Component c) {
        MeshRenderer meshToFadeOut = c.GetComponent<MeshRenderer>();

        Color matColor = meshToFadeOut.material.color;
        meshToFadeOut.material.color = new Color(matColor.r, matColor.g, matColor.b, Mathf.Lerp(matColor.a, 0, Time.deltaTime * fadeSpeed));

        if(matColor.a <= 0.2f)
            DisableParticles();

        if(matColor.a <= 0.02f) {
            meshToFadeOut.material.color = new Color(matColor.r, matColor.g, matColor.b, 0);
            fading = false;
        }
    }

    void FadeOutSkinnedMeshRenderer(Component c) {
        SkinnedMeshRenderer skinMeshToFadeOut = c.GetComponent<SkinnedMeshRenderer>();

        Color matColor = skinMeshToFadeOut.material.color;
        skinMeshToFadeOut.material.color = new Color(matColor.r, matColor.g, matColor.b, Mathf.Lerp(matColor.a, 0, Time.deltaTime * fadeSpeed));

        if(matColor.a <= 0.2f)
            DisableParticles();

        if(matColor.a <= 0.02f) {
            skinMeshToFadeOut.material.color = new Color(matColor.r, matColor.g, matColor.b, 0);
            fading = false;
        }
    }

    // Disables all particle systems on prefab
    void DisableParticles() {
        // Without includeInactive only active particle systems are found, so repeat calls skip
        // those already switched off.
        ParticleSystem[] ps = transform.GetComponentsInChildren<ParticleSystem>();

        for(int i = 0; i < ps.Length; i++) {
            ps[i].gameObject.SetActive(false);
        }

        // Searches inactive children too; the prefab must contain a descendant named
        // EffectsHolder, or Find returns null and this line throws.
        transform.GetComponentsInChildren<Transform>(true).ToList().Find(x => x.name.Equals("EffectsHolder")).gameObject.SetActive(false);
    }
}
