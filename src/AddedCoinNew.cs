/*
 * Animates one coin pickup. Start tweens the coin to a random point within circleSize of the world
 * origin, then MoveToTarget flies it to a destination chosen by cSpace. On arrival it spawns the
 * particle prefab under the coin's parent, plays the coin sound and destroys the coin. When
 * coinWordCoin is set, Start only shortens time2 and starts no tween.
 */
using UnityEngine;
using TMPro;

public class AddedCoinNew : MonoBehaviour
{
    public bool coinWordCoin;
    public Transform target;
    public GameObject particle;

    public CoinSpace cSpace;

    public enum CoinSpace
    {
        TwoD,
        ThreeD,
        Album
    }

    public float circleSize = 1.7f;

    public float time1 = 0.7f;
    public float time2 = 1f;

    void Start()
    {
        if (coinWordCoin == true)
        {
            time2 = 0.7f;
            return;
        }

        // The Vector2 becomes a Vector3 with z = 0 when passed to LeanTween.move, so the scatter
        // point lies on the z = 0 plane.
        Vector2 v = Random.insideUnitCircle * circleSize;
        if(cSpace == CoinSpace.ThreeD)
        {
            v.y += 0.45f;
        }
        LeanTween.move(this.gameObject, v, Random.Range(0.35f, 0.5f)).setEase(LeanTweenType.easeOutCubic).
            setOnComplete(() =>
            {
                MoveToTarget();
            });
    }

    void MoveToTarget()
    {
        Vector3 r = Vector3.zero;
        switch (cSpace)
        {
            case CoinSpace.TwoD:
                r = target.transform.position;
                if (PuzzleUIHandler.Instance != null)
                {
                    r = PuzzleUIHandler.Instance.coinsText.transform.position;
                }
                else
                {
                    r = UIHandler.Instance.coinsText.transform.position;
                }
                // The end point's depth is fixed at -45 whatever the coins text's own z is.
                r.z = -45;
                // One duration drives both the scale and the move. Each scale axis takes t/2 up to
                // 0.9 and t/2 down to 0.65, so it ends with the move; for t = 0.8 that is 0.4 +
                // 0.4 seconds.
                float t = Random.Range(time1, time2);

                LeanTween.scaleX(this.gameObject, 0.9f, t / 2).
                    setEase(LeanTweenType.easeInBack).setOnComplete(() =>
                    {
                        LeanTween.scaleX(gameObject, 0.65f, t / 2).setEase(LeanTweenType.easeOutBack);

                    });
                LeanTween.scaleY(this.gameObject, 0.9f, t / 2).
                    setEase(LeanTweenType.easeInBack).setOnComplete(() =>
                    {
                        LeanTween.scaleY(gameObject, 0.65f, t / 2).setEase(LeanTweenType.easeOutBack);

                    });

                LeanTween.move(this.gameObject, r, t).
                    setEase(LeanTweenType.easeInCubic).setOnComplete(()
                    =>
                    {
                        // The particle spawns one unit lower on z than the coin. It is parented to
                        // the coin's parent, so it outlives the coin destroyed just after.
                        var g = Instantiate(particle,
                              new Vector3(transform.position.x, transform.position.y, transform.position.z - 1), Quaternion.identity);
                        g.transform.SetParent(transform.parent);

                        g.transform.localScale = new Vector3(1, 1, 1);
                        AudioHandler.Instance.PlayCoinGetSound();
                        Destroy(gameObject);
                    });
                break;

            case CoinSpace.ThreeD:
                r = target.transform.position;
                float time = Random.Range(time1, time2);
                LeanTween.move(this.gameObject, r, time).
                    setEase(LeanTweenType.easeInCubic).setOnComplete(()
                    =>
                    {
                        // ThreeD offsets the particle by only 0.1 on z and shrinks it to a tenth
                        // of unit scale.
                        var g = Instantiate(particle,
                             new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f), Quaternion.identity);
                        g.transform.SetParent(transform.parent);

                        g.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                        AudioHandler.Instance.PlayCoinGetSound();
                        Destroy(gameObject);
                    });
                break;
            case CoinSpace.Album:

                r = target.transform.position;

                LeanTween.move(this.gameObject, r, Random.Range(time1, time2)).
                    setEase(LeanTweenType.easeInCubic).setOnComplete(()
                    =>
                {
                    // Album spawns the particle at the coin's exact position.
                    var g = Instantiate(particle,
                          new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
                    g.transform.SetParent(transform.parent);

                    g.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                    AudioHandler.Instance.PlayCoinGetSound();
                    Destroy(gameObject);
                });
                break;
        }
    }
}
