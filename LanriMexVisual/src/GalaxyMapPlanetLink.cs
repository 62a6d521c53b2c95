/*
 * Draws one link between two galaxy-map planets as a LineRenderer with a capsule collider for
 * picking, and animates the link when waves are flagged on it. The setters store color, thickness,
 * dotted style, warning mode and wave launch time. RenderLink is called repeatedly: on its first
 * call it builds the Unity objects, and on every call it applies the current width, color,
 * material and warning animation. Wave timing is shared state: SetWaveLaunchTime records it once,
 * and RenderLink or the incoming-wave animation sets it back to zero so the next launch can be
 * captured.
 */
using UnityEngine;
using LanriMex;
using IxsaTia;

public class GalaxyMapPlanetLink : GalaxyMapPlanetLinkBase
{
    /// <summary>
    /// Shared by every link so that each created line object gets a distinct name; it is
    /// incremented only in Initialize.
    /// </summary>
    private static int lineLinkNumber = 1;
    private Color Color;
    public Vector3 Position1;
    public Vector3 Position2;
    private float thicknessMultiplier = 1f; // alwasy default now that we removed it
    /// <summary>
    /// Starts at -1 so the first width comparison differs from any real width.
    /// </summary>
    private float lastLineWidth = -1f;
    private Color lastColor = Color.black;
    private bool shouldNowBeShowingDotted = false;
    public bool ForwardDirection = true; //used for attack waves      // primary target away from or toward secondary target?
    /// <summary>
    /// Multiplied component-wise into the link color when both planets are darkened, which cuts RGB
    /// to a tenth and leaves alpha unchanged.
    /// </summary>
    public static readonly Color darkenedColor = new Color(0.1f, 0.1f, 0.1f, 1f);

    private GameObject lineRenderObj;
    private LineRenderer lineRend;
    private Material alertMaterial;
    private GameObject warpObj;
    private ParticleSystem warp;

    /// <summary>
    /// Game seconds at which the current incoming wave was first reported and at which it launches;
    /// zero means no wave is being tracked.
    /// </summary>
    private int WaveAnnounceTime;
    private int WaveLaunchTime;
    private CapsuleCollider capsule;
    private PlanetLinkMarker linkMarker;
    /// <summary>
    /// The collider radius is this times the line width, so the picking area is wider than the
    /// drawn line; the capsule is also shortened by this amount at each end.
    /// </summary>
    private const float ColliderThicknessMultiplier = 6f;
    private const float WarpObjectScale = 4f;
    public WarningLevel WarningMode;

    public override void RenderLink()
    {
        if (ZenmevelVisualOrganizer.Instance.GalaxyMapPlanetParent == null || ZenmevelVisualOrganizer.Instance.GalaxyMapLineMaterial == null) return;
        // Width grows linearly once the galaxy camera rises above the scale-up height; e.g. with
        // multiplier 1, the camera 20 units above that height and a factor of 0.1, the width is
        // 1.5 + 2 = 3.5.
        float lineWidth = 1.5f * thicknessMultiplier;
        float cameraHeight = ZenmevelMainGameVisuals.Instance.GalaxyCameraPos.y;
        if (cameraHeight > ExternalVisualConstants.Instance.galaxyplanet_scale_up_starts_at_y)
        {
            float height = cameraHeight - ExternalVisualConstants.Instance.galaxyplanet_scale_up_starts_at_y;
            lineWidth += height * ExternalVisualConstants.Instance.galaxyplanet_line_scale_up_factor;
        }

        if (lineRenderObj == null)
        {
            Initialize(lineWidth);
        }

        if (System.Math.Abs(lastLineWidth - lineWidth) > float.NegativeInfinity)
        {
            UpdateLineWidth(lineWidth);
        }

        // Set only when both planets exist, both have visual objects and both were last drawn
        // darkened; one darkened end leaves the link at full color.
        bool playerTwoDarkened = false;
        if (PlanetOne != null && PlanetOne.GalaxyMapVisualObject != null && PlanetOne.GalaxyMapVisualObject.lastWasDarkened == true)
        {
            if (PlanetTwo != null && PlanetTwo.GalaxyMapVisualObject != null && PlanetTwo.GalaxyMapVisualObject.lastWasDarkened == true)
            {
                playerTwoDarkened = true;
            }
        }
        Color TheColor;
        if (playerTwoDarkened)
        {
            TheColor = Color * darkenedColor;
        }
        else{
            TheColor = Color;
        }
        if (lastColor != TheColor)
        {
            lastColor = TheColor;
            lineRend.endColor = lineRend.startColor = TheColor;
        }

        switch (WarningMode)
        {
            case WarningLevel.PotentialWaves:
                lineRend.material = alertMaterial;
                warpObj.SetActive(false);
                AnimatePotentialWave();
                // The potential-wave and no-warning states clear wave timing so that
                // SetWaveLaunchTime can record a fresh announce time for the next wave.
                WaveAnnounceTime = WaveLaunchTime = 0;
                break;
            case WarningLevel.IncomingWaves:
                lineRend.material = alertMaterial;
                warpObj.SetActive(true);
                AnimateIncomingWave();
                break;
            case WarningLevel.None:
                lineRend.material = shouldNowBeShowingDotted ? ZenmevelVisualOrganizer.Instance.GalaxyMapLineMaterialDotted : ZenmevelVisualOrganizer.Instance.GalaxyMapLineMaterial;
                warpObj.SetActive(false);
                WaveAnnounceTime = WaveLaunchTime = 0;
                break;
        }
    }

    void Initialize(float lineWidth)
    {
        // Parented under the galaxy planet container; the layer set below lets raycasts on the
        // planet-link mask hit this link.
        lineRenderObj = GameObject.Instantiate(ZenmevelVisualOrganizer.Instance.GalaxyMapLinePrefab, ZenmevelVisualOrganizer.Instance.GalaxyMapPlanetParent) as GameObject;
        lineRenderObj.transform.position = Position1;
        lineRenderObj.layer = (int)CollisionLayers.BinaryGalaxyPlanetLink;
        lineRenderObj.name = "Planet Link #" + (lineLinkNumber++);
        lineRend = lineRenderObj.GetComponent<LineRenderer>();
        lineRend.useWorldSpace = true;
        // Reading material gives this renderer its own instance, so the texture scale and later
        // scroll offsets affect only this link; that instance is kept as the alert material and
        // swapped back in during warnings.
        lineRend.material.mainTextureScale = new Vector2(0.1f, 0.3f);
        alertMaterial = lineRend.material;
        warpObj = lineRenderObj.transform.Find("Warp").gameObject;
        warp = warpObj.GetComponent<ParticleSystem>();

        lineRend.SetPosition(0, Position1);
        lineRend.SetPosition(1, Position2);

        linkMarker = lineRenderObj.GetComponent<PlanetLinkMarker>();
        // Back-reference so that a raycast hit on this object's collider can be traced to this
        // link.
        linkMarker.Link = this;

        capsule = lineRenderObj.GetComponent<CapsuleCollider>();
        capsule.radius = lineWidth * ColliderThicknessMultiplier;
        capsule.center = Vector3.zero;
        // Direction 2 is the Z axis, which LookAt aims along the line, so the capsule lies along
        // the link with its transform at the midpoint.
        capsule.direction = 2;
        capsule.transform.position = Position1 + (Position2 - Position1) / 2f;
        capsule.transform.LookAt(Position1);
        capsule.gameObject.layer = (int)CollisionLayers.BinaryGalaxyPlanetLink;
        // Shortened by 12 units in total, 6 at each end, so the collider stops short of the
        // planets; e.g. a link 100 long gets an 88-long capsule.
        capsule.height = (Position2 - Position1).magnitude - 2f * ColliderThicknessMultiplier;

        UpdateLineWidth(lineWidth);
    }

    /// <summary>
    /// Keeps the line width, collider radius and warp particle scale in step; e.g. width 2 gives
    /// radius 12 and warp scale 8.
    /// </summary>
    void UpdateLineWidth(float lineWidth)
    {
        lastLineWidth = lineWidth;
        lineRend.startWidth = lineRend.endWidth = lineWidth;
        capsule.radius = lineWidth * ColliderThicknessMultiplier;
        warpObj.transform.localScale = Vector3.one * WarpObjectScale * lineWidth;
    }



    private void AnimatePotentialWave()
    {
        // Slow scroll, 0.2 per second wrapped to 0..1, for a wave that may come.
        float offset = ComputeTimeOffset(1, 0.2f);
        lineRend.material.mainTextureOffset = new Vector2(0, offset);
    }

    private void AnimateIncomingWave()
    {
        // Animates only until the launch second; after that the timing is cleared and the warp
        // stays where it last was.
        if (World_AIW2.Instance.GameSecond < WaveLaunchTime)
        {
            float offset = ComputeTimeOffset(1, 1.5f);
            lineRend.material.mainTextureOffset = new Vector2(0, offset);
            // Fraction of the announce-to-launch span that has elapsed, including the partial
            // current second; e.g. announced at 100, launching at 110, now 105.5 gives 1 - 4.5/10
            // = 0.55.
            float x = 1 - ((WaveLaunchTime - (World_AIW2.Instance.GameSecond + World_AIW2.Instance.ProgressTowardsNextFullSecond.ToFloatNonSim())) / (WaveLaunchTime - WaveAnnounceTime));
            Vector3 warpPosition;
            // The warp particles travel from the primary end toward the other end, so the
            // direction decides which planet is the start.
            if (ForwardDirection)
            {
                warpPosition = Vector3.Lerp(Position1, Position2, x);
            }
            else {
                warpPosition = Vector3.Lerp(Position2, Position1, x);
            }
            warp.transform.position = warpPosition;
        }
        else
        {
            WaveAnnounceTime = WaveLaunchTime = 0;
        }
    }

    private float ComputeTimeOffset(float max, float speedMultiplier)
    {
        float offset;
        // Wraps elapsed time into 0..max; e.g. time 3 at speed 1.5 with max 1 gives 0.5, which
        // becomes -0.5 when not forward so the texture scrolls the other way.
        offset = Mathf.Repeat(Time.time * speedMultiplier, max);
        if (!ForwardDirection)
        {
            offset *= -1;
        }
        return offset;
    }

    public override void SetColor(Color color)
    {
        Color = color;
    }

    public override void SetThicknessMultiplier(float multiplier)
    {
        thicknessMultiplier = multiplier;
    }

    public override void SetShouldPlanetLinkBeDottedStyle(bool YesDotted)
    {
        shouldNowBeShowingDotted = YesDotted;
    }    
    
    public override void SetWarningMode(WarningLevel value, bool forwardDirection)
    {
        WarningMode = value;
        ForwardDirection = forwardDirection;
    }

    public override void SetWaveLaunchTime(int waveLaunchTime)
    {
        // Zero is ignored; once a wave is being tracked, later calls keep the first launch time
        // until the timing is cleared.
        if (waveLaunchTime == 0) return;
        if (WaveAnnounceTime == 0)
        {
            WaveAnnounceTime = World_AIW2.Instance.GameSecond;
            WaveLaunchTime = waveLaunchTime;
        }
    }
}
public class PlanetLinkMarker : MonoBehaviour
{
    public GalaxyMapPlanetLink Link;
}
