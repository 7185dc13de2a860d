/*
 * A tappable letter brick that reports selection to the BrickSpawner found among its parents and
 * drives its own look. Input arrives through Pressed or through a trigger contact with the object
 * named LineCollider; both are gated by canCollideWithLine and forwarded to the spawner.
 * Visibility is a single clamped alpha that the Alpha setter pushes into the mesh material, the
 * shadow sprites, the text and the live star particles, and the fade and animation methods tween
 * it or the transform with LeanTween. savedScale and savedRot are the rest pose that the
 * animations return to.
 */
using TMPro;
using UnityEngine;

public class BrickLetter : MonoBehaviour
{
    private BrickSpawner brickSpawner;

    private char letter = 'q';
    public Color StandardColorTint = new Color(1, 1, 1);

    public Color clueColor = new Color(0.7f, 0.7f, 0.7f);
    public ParticleSystem starsParticle;
    public TextMeshPro letterText;

    public Animator animator;
    public MeshRenderer meshRenderer;
    Material meshMaterial;

    public SpriteRenderer[] shadows;

    public bool canCollideWithLine = false;
    public bool isClue;


    public Vector3 savedScale;
    public Vector3 savedRot;


    private float alpha = 1;

    /// <summary>
    /// Caches the spawner, the animator and the renderer's material; the Alpha setter fetches the
    /// material itself if Alpha is set before this runs.
    /// </summary>
    void Start()
    {
        brickSpawner = GetComponentInParent<BrickSpawner>();
        animator  = this.GetComponent<Animator>();
        meshMaterial = meshRenderer.material;
    }

    /// <summary>
    /// Clicks are ignored unless line contact is enabled, the brick is at least 90% opaque and the
    /// spawner is not shuffling.
    /// </summary>
    public void Pressed()
    {
        if (!canCollideWithLine || alpha < 0.9f)
        {
            return;
        }
        if (brickSpawner.isShuffling)
        {
            return;
        }

        brickSpawner.ClickedBrick(this);
    }

    public void SetParticlesActive(bool active)
    {
        ParticleSystem.EmissionModule module = starsParticle.emission;
        module.enabled = active;
    }

    public void SelectAnimation()
    {
        // Shrinks to 90% of savedScale and tilts the Y rotation by a random -18..17 degrees and
        // back once.
        LeanTween.scale(this.gameObject, savedScale * 0.9f, .2f).setEase(LeanTweenType.easeOutBack);
        LeanTween.rotateLocal(this.gameObject, new Vector3(0, UnityEngine.Random.Range(-18, 18), 0), 0.2f).setLoopPingPong(1);

        AudioHandler.Instance.PlayLetterSound();
    }

    public void ReleaseAnimation()
    {
        // Cancelling first stops a running select tween before the rest pose is restored.
        LeanTween.cancel(this.gameObject);
        LeanTween.scale(this.gameObject, savedScale, .2f).setEase(LeanTweenType.easeOutBack);
        LeanTween.rotateLocal(this.gameObject, savedRot, 0.2f);
    }

    public void WrongAnimation()
    {
        // Fades out and deactivates after 0.2 s, while a punch tween shakes the brick 0.2 units
        // along x.
        FadeOut(0.2f, () => {
            this.gameObject.SetActive(false);

        });
        float sx = this.transform.localPosition.x;
        LeanTween.moveLocalX(this.gameObject, sx + 20f/100f, 0.20f).setEase(LeanTweenType.punch).setOnComplete(() =>
        {

        });
    }

    public void Release()
    {

    }

    public void OnTriggerEnter(Collider other)
    {
        // Unlike Pressed, this path does not check alpha or isShuffling.
        if (!canCollideWithLine)
        {
            return;
        }

        if (other.transform.name == "LineCollider")
        {
            brickSpawner.MovedOver(this);
        }
    }

    public char Letter
    {
        get
        {
            return letter;
        }

        set
        {
            letter = value;
            letterText.text = letter + "";
        }
    }


    public void FadeIn(float time = 1, System.Action onComplete = null)
    {
        // The tint depends on isClue; the tween runs from the current Alpha to 1 through the
        // clamping setter.
        float targetAlpha = isClue ? 1f : 1f;
        if (isClue)
        {
            meshRenderer.material.color = clueColor;
        }
        else
        {
            meshRenderer.material.color = StandardColorTint;
        }
        LeanTween.value(Alpha, targetAlpha, time).
            setOnUpdate((float value) => {
                Alpha = Mathf.Clamp(value, 0, 1f);
            }).
            setOnComplete(onComplete);
    }

    public void FadeOut(float time = 1, System.Action onComplete = null)
    {

        // The tween ends at -0.01, which the setter clamps to 0.
        LeanTween.value(Alpha, -0.01f, time).
            setOnUpdate((float value) => {
                Alpha = Mathf.Clamp(value, 0, 1f);
            }).
            setOnComplete(onComplete);
    }

    public float Alpha
    {
        get
        {
            return alpha;
        }

        set
        {
            if (meshMaterial == null)
            {
                meshMaterial = meshRenderer.material;
            }
            alpha = value;
            alpha = Mathf.Clamp(alpha, 0, 1f);

            if (meshMaterial != null)
            {
                Color c = meshMaterial.color;
                c.a = alpha;
                meshMaterial.color = c;
            }

            // All shadows take the first shadow's colour, with alpha capped at 0.3.
            if (shadows != null && shadows.Length > 0)
            {
                Color c = shadows[0].color;
                c.a = alpha;
                c.a = Mathf.Clamp(c.a, 0f, 0.3f);
                for (int i = 0; i < shadows.Length; i++)
                {
                    shadows[i].color = c;
                }
            }



            if (letterText != null)
            {
                Color c = letterText.color;
                c.a = alpha;
                letterText.color = c;
            }

            // Only particles alive at this moment get the new alpha, written into their start
            // colour.
            if (starsParticle != null)
            {
                var ps = new ParticleSystem.Particle[starsParticle.particleCount];
                starsParticle.GetParticles(ps);

                for (int i = 0; i < ps.Length; i++)
                {
                    Color c = ps[i].GetCurrentColor(starsParticle);
                    c.a = alpha;
                    ps[i].startColor = c;
                }

                starsParticle.SetParticles(ps, ps.Length);
            }

        }
    }
}
