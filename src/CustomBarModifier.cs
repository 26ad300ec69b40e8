/*
 * Draws a shader-based fill bar by writing _FillRatio, and optionally a trailing _FillRatio2, on a
 * per-instance material. The material sits either on a mesh Renderer or, in uGUI mode, on a
 * CanvasRenderer that is given a material copy and a mesh. update_bar stores its input in testVal,
 * and Update re-applies testVal every frame, so the last ratio pushed stays in effect and the
 * second bar keeps easing toward it. OnEnable clears the initialized flag so the canvas material
 * is rebuilt after re-enabling, and OnDisable clears the CanvasRenderer.
 */
using UnityEngine;

public class CustomBarModifier : MonoBehaviour
{

    public Renderer myMeshRenderer;
    private Material barMaterial;
    public bool directionReversed;
    /// <summary>
    /// Last ratio passed to update_bar; Update re-applies it every frame.
    /// </summary>
    public float testVal;
    public bool enableDoubleBar;
    public float barChangeRate;
    /// <summary>
    /// Current value of the trailing bar, moved toward the main ratio by barChangeRate per second.
    /// </summary>
    private float barFill2Ratio;

    /// <summary>
    /// True once the uGUI material and mesh have been assigned; OnEnable resets it.
    /// </summary>
    private bool initialized;
    public bool uGUIModeEnabled;
    public CanvasRenderer myRenderer;
    public Material materialToSet;
    public RectTransform myRectTransform;
    public Mesh meshToSet;


    /// <summary>
    /// Acts only in uGUI mode, and only on the first call after enabling; Clear drops the old
    /// material and mesh before a new material copy is assigned.
    /// </summary>
    private void initialize_bar()
    {
        if (uGUIModeEnabled && !initialized)
        {
            myRenderer.Clear();
            // Copying materialToSet keeps each bar's fill values separate from every other bar
            // that uses the same asset.
            barMaterial = new Material(materialToSet);

            myRenderer.SetMaterial(barMaterial, null);

            myRenderer.SetMesh(meshToSet);

            initialized = true;
        }
    }

    private void OnEnable()
    {
        initialized = false;
    }

    private void OnDisable()
    {
        if (myRenderer != null)
        {
            myRenderer.Clear();
        }
    }

    void Start()
    {
        // A double bar starts its trailing value full (1), so it drains down to the first ratio; a
        // single bar sets 0, which is then never used.
        if (enableDoubleBar)
        {
            barFill2Ratio = 1f;
        }
        else
        {
            barFill2Ratio = 0f;
        }

        if (uGUIModeEnabled)
        {
            barMaterial = new Material(materialToSet);

            myRenderer.SetMaterial(barMaterial, null);

            myRenderer.SetMesh(meshToSet);

            initialized = true;
        }
        else if (barMaterial == null)
        {

            // Renderer.material returns an instance for this renderer, so fill changes affect only
            // this object.
            barMaterial = gameObject.GetComponent<Renderer>().material;
        }
    }

    /// <summary>
    /// Points barMaterial at myMeshRenderer's material and sets its main texture. Disabling the
    /// component stops Update from overwriting fill values until update_bar runs again, because
    /// update_bar re-enables it.
    /// </summary>
    public void swap_ability_frame_window(Texture frameTexure)
    {
        if (enableDoubleBar)
        {
            barFill2Ratio = 1f;
        }
        else
        {
            barFill2Ratio = 0f;
        }

        initialize_bar();
        barMaterial = myMeshRenderer.material;

        enabled = false;

        barMaterial.SetTexture("_MainTex", frameTexure);
    }

    public void update_bar(float ratio)
    {
        testVal = ratio; 
        initialize_bar();

        if (barMaterial == null)
        {
            barMaterial = gameObject.GetComponent<Renderer>().material;
        }

        enabled = true;
        if (barMaterial != null)
        {
            // Only the top end is clamped: 1.4 becomes 1, while values below 0 pass through.
            if (ratio > 1)
            {
                ratio = 1;
            }
            // A reversed bar writes the complement, so a ratio of 0.3 is written as 0.7.
            if (!directionReversed)
            {
                barMaterial.SetFloat("_FillRatio", ratio);
            }
            else
            {
                barMaterial.SetFloat("_FillRatio", 1f - ratio);
            }

            if (enableDoubleBar)
            {
                // The trailing value moves barChangeRate * deltaTime per call and is not snapped
                // to the target. For example, a rate of 0.5 over a 0.02 s frame moves it 0.01.
                if (barFill2Ratio > ratio)
                {
                    barFill2Ratio -= barChangeRate * Time.deltaTime;
                }
                else if (barFill2Ratio < ratio)
                {
                    barFill2Ratio += barChangeRate * Time.deltaTime;
                }

                if (!directionReversed)
                {
                    barMaterial.SetFloat("_FillRatio2", barFill2Ratio);
                }
                else
                {
                    barMaterial.SetFloat("_FillRatio2", 1f - barFill2Ratio);
                }
            }
        }
    }

    void Update()
    {
        // Re-applying the stored ratio every frame keeps the trailing bar moving even when no
        // caller is updating it.
        update_bar(testVal);
    }
}
