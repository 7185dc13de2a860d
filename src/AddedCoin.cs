/*
 * Flings a coin RectTransform to a random point within 100 units over 0.35 s, then leaves a
 * particle one unit nearer in z and destroys the coin.
 */
using UnityEngine;

public class AddedCoin : MonoBehaviour
{
    public RectTransform shopRect;
    public GameObject particle;

    private void Start()
    {
        LeanTween.move((RectTransform)transform, (Vector3)(Random.insideUnitCircle * 100), 0.35f).setOnComplete(() => {

            GameObject g = Instantiate(particle, new Vector3(transform.position.x, transform.position.y, transform.position.z - 1f), Quaternion.identity);
            g.transform.SetParent(transform.parent);
            g.transform.localScale = new Vector3(1f, 1f, 1f);

            Destroy(gameObject);
        });
    }
}
