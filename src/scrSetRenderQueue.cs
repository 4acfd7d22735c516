/*
 * On start, writes render queue values into the renderer's shared materials. queue goes into the
 * first material, then queues[i] goes into material i, so a queues[0] entry overrides queue.
 * Because the materials are shared, every renderer using them is affected.
 */
using UnityEngine;

/// Set the render queue of the current object to a custom value.

[AddComponentMenu("Effects/SetRenderQueue")]
[RequireComponent(typeof(Renderer))]
public class scrSetRenderQueue : MonoBehaviour {
    public int[] queues;
    public int queue = 1;

    protected void Start()
    {
        // A null queues array skips both assignments, including the single queue value.
        if (!GetComponent<Renderer>() || !GetComponent<Renderer>().sharedMaterial || queues == null)
            return;

        GetComponent<Renderer>().sharedMaterial.renderQueue = queue;
        for (int i = 0; i < queues.Length && i < GetComponent<Renderer>().sharedMaterials.Length; i++) {
            GetComponent<Renderer>().sharedMaterials[i].renderQueue = queues[i];
        }
    }
}
