/*
 * At startup, starts every listed scroller once in random order, each Delay seconds after the
 * previous one, emptying the list as it goes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticlesManager : MonoBehaviour
{
    public List<ParticlesScroller> ParticlesScroller;

    [Range(0,10)]
    public float Delay = 0;

    private void Start()
    {
        float delay = 0;
        while (ParticlesScroller.Count > 0)
        {
            int j = UnityEngine.Random.Range(0, ParticlesScroller.Count);
            ParticlesScroller p = ParticlesScroller[j];
            ParticlesScroller.Remove(p);
            p.Play(delay);
            delay += Delay;
        }
    }
}
