/*
 * Winds down a room's dust effect: after a delay it stops both dust emitters while speeding up
 * their simulation so leftover particles clear quickly, then starts the shining effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DustyRoomScript : MonoBehaviour {
    public ParticleSystem LargeDustParticles;
    public ParticleSystem SmallDustParticles;
    public ParticleSystem ShiningParticles;

    public void Awake() {
        // Kept off until stopParticles switches it on.
        ShiningParticles.Stop();
    }

    public void StopParticles(float delay) {
        StartCoroutine(stopParticles(delay));
    }

    public IEnumerator stopParticles(float delay) {
        yield return Yielders.Get(delay);
        var largeParticles = LargeDustParticles.main;

        // The module struct writes through to the system, so tweening its speed hurries out
        // particles still alive after Stop.
        LeanTween.value(1f, 5f, 1f).setOnUpdate((float val) => { largeParticles.simulationSpeed = val; });
        LargeDustParticles.Stop();

        var smallParticles = SmallDustParticles.main;
        LeanTween.value(1f, 2f, 1f).setOnUpdate((float val) => { smallParticles.simulationSpeed = val; });
        SmallDustParticles.Stop();

        ShiningParticles.Play();
    }
}
