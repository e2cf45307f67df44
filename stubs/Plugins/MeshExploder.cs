// Stand-in for the MeshExploder effect asset: the flying fragments are a renderer's business, so
// exploding prints that the object exploded.
using System;
using UnityEngine;

public class MeshExploder : MonoBehaviour
{
    public float maxSpeed = 1f;
    public float fadeTime = 2f;
    public float fadeWaitTime = 0.5f;

    public void Explode() => Console.WriteLine("Exploded: " + name);
}
