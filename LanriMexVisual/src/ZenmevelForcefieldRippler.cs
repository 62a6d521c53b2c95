/*
 * Shows impact ripples on a force-field mesh by feeding up to 24 hit points into per-slot shader
 * properties of its own material. DoHit writes each hit into the next slot of a ring buffer and
 * reactivates the object. Update fades the alpha of every slot each frame and deactivates the
 * object once all slots have faded.
 */
using UnityEngine;
using IxsaTia;

public class ZenmevelForcefieldRippler : MonoBehaviour
{
    /// <summary>
    /// The property names _Pos_0.._Pos_23 and _Pow_0.._Pow_23 are built from this count.
    /// </summary>
    private int interpolators = 24;
    private int curProp=0;
    private int[] shaderPosID;
    private int[] shaderPowID;
    Vector4[] shaderPos;
    public const float DecaySpeed = 2; // (much more than this was just looking weird)

    private Transform selfT; //keep this cached, so that its ready for threaded access
    private Renderer rend; //keep this cached, for threaded access
    private Material mat; //this is the instanced material for just us
    private MeshFilter mesh;
    public SphereCollider SphereColl;

    // Use this for initialization
    void Start()
    {
        // Initialization runs once; a second Start returns early because the transform is already
        // cached.
        if (selfT) return;
        selfT = transform; //cache this so that we can access it from the background thread safely
        rend = GetComponent<Renderer>();
        mat = rend.material;
        mesh = this.gameObject.GetComponent<MeshFilter>();
        shaderPosID = new int[interpolators];
        shaderPowID = new int[interpolators];
        for (int i = 0; i < interpolators; i++)
        {
            shaderPosID[i] = Shader.PropertyToID("_Pos_" + i);
            shaderPowID[i] = Shader.PropertyToID("_Pow_" + i);
        }
        shaderPos = new Vector4[interpolators];
    }
    public Vector3 GetCloserPointOnForceFieldIfPossible( Vector3 hitPoint)
    {
        if (this.SphereColl)
        {
            return SphereColl.ClosestPoint(hitPoint);
        }
        return hitPoint;
    }
    
    public void DoHit(Vector3 hitPoint, float hitPower = 0, float hitAlpha = 1)
    {
        EnableOrDisableAsNeeded(true);
        if (this.SphereColl)
        {
            hitPoint = SphereColl.ClosestPoint(hitPoint);
        }
        // Stored in mesh-local space with w as the alpha; the position reaches the material in the
        // next FadeMask, while the power is set right away.
        Vector4 newV = (Vector4)mesh.transform.InverseTransformPoint(hitPoint);
        newV.w = Mathf.Clamp(hitAlpha, 0f, 1f);
        shaderPos[curProp] = newV;
        mat.SetFloat(shaderPowID[curProp], hitPower);
        // After 24 hits, the oldest slot is overwritten.
        curProp++;
        if (curProp == interpolators)
            curProp = 0;
    }
    
    void Update()
    {
        FadeMask();
    }

    private void FadeMask()
    {
        bool anyActive = false;
        for (int i = 0; i < interpolators; i++)
        {
            if (shaderPos[i].w > 0)
            {
                // Lerping toward just below zero lets alpha reach zero after the clamp, rather
                // than only approaching it; at 60 fps about 3% is lost per frame.
                shaderPos[i].w = Mathf.Lerp(shaderPos[i].w, -0.0001f, Time.smoothDeltaTime * DecaySpeed);
                shaderPos[i].w = Mathf.Clamp(shaderPos[i].w, 0f, 1f);
                
                mat.SetVector(shaderPosID[i], shaderPos[i]);
                anyActive = true;
            }
        }
        // Deactivating stops Update, so fading resumes only when DoHit reactivates the object.
        if (!anyActive)
            EnableOrDisableAsNeeded(false);
    }

    bool isEnabled = true;
    private void EnableOrDisableAsNeeded(bool Enable)
    {
        if (Enable == isEnabled) return;
        isEnabled = Enable;
        this.gameObject.SetActive(Enable);
    }
    
}
