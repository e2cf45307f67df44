/*
 * Tests single behaviours by building a small scene per test out of inactive objects. Each test
 * sets the needed fields, then activates the objects so Awake sees those fields. It then advances
 * simulated time through EngineHost, one frame or a span of seconds, and checks positions,
 * materials, activity and callbacks. Objects created without a parent are collected by the test
 * instance and destroyed in Dispose. xUnit creates a fresh instance for each test, so no scene
 * survives into the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Single behaviours and the loaders, each in a small scene of the test's own.</summary>
public class SceneBehaviourTests : IDisposable
{
    /// <summary>
    /// Only parentless objects are listed, because destroying a root also destroys the children
    /// attached to it through Make.
    /// </summary>
    readonly List<GameObject> m_Roots = new List<GameObject>();

    /// <summary>An inactive object, so that its fields are set before its Awake, as in a scene file.</summary>
    GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        if (parent == null) m_Roots.Add(go); else go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Advances simulated engine time by the given span. RunFrame, used elsewhere, advances exactly
    /// one frame.
    /// </summary>
    static void Run(float seconds) => EngineHost.RunSeconds(seconds);

    public void Dispose()
    {
        foreach (GameObject root in m_Roots) Object.DestroyImmediate(root);
    }

    [Fact]
    public void AlphaFaderPulsesTheTint()
    {
        GameObject go = Make("Fader", Vector3.zero);
        var fader = go.AddComponent<AlphaFader>();
        fader.Renderer = go.AddComponent<MeshRenderer>();
        fader.Ease = Ease.InQuad;
        // The tint alpha is sampled along a pulse. At 0.5 s it lies between 0.72 and 0.84. At 1.02
        // s it has dropped to 0.10 to 0.16. At 2.02 s it is back near 1.
        go.SetActive(true);
        Run(0.5f);
        Assert.InRange(fader.Renderer.material.GetColor("_TintColor").a, 0.72f, 0.84f);
        Run(0.52f);
        Assert.InRange(fader.Renderer.material.GetColor("_TintColor").a, 0.10f, 0.16f);
        Run(1f);
        Assert.InRange(fader.Renderer.material.GetColor("_TintColor").a, 0.95f, 1f);
    }

    [Fact]
    public void CustomGravityPullsByItsOwnScale()
    {
        GameObject go = Make("Heavy", Vector3.zero);
        // The test never adds a Rigidbody, yet one is read below, so it comes with CustomGravity.
        // With a scale of 2 and the engine's own gravity off, half a second gives about 2 × 9.81 ×
        // 0.5 = 9.81 downward. The range allows 0.45 to 0.55 of 19.62.
        go.AddComponent<CustomGravity>().gravityScale = 2;
        go.SetActive(true);
        Run(0.5f);
        var body = go.GetComponent<Rigidbody>();
        Assert.False(body.useGravity);
        Assert.InRange(body.velocity.y, -19.62f * 0.55f, -19.62f * 0.45f);
    }

    [Fact]
    public void FallDropsTheObjectAndYReplaysIt()
    {
        GameObject go = Make("Faller", Vector3.zero);
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<BoxCollider>();
        var mover = go.AddComponent<MovementController>();
        go.AddComponent<Fall>();
        go.SetActive(true);
        // Half a second in, the object sits between 0.5 and 4 above its start, and movement is
        // blocked. By 1.1 s it has settled at y = 0. Pressing Y starts the sequence again, so 0.2
        // s later it is high up once more.
        Run(0.5f);
        Assert.InRange(go.transform.position.y, 0.5f, 4f);
        Assert.False(mover.IsMovementAllowed);
        Run(0.6f);
        Assert.Equal(0f, go.transform.position.y, 3);
        EngineHost.PressKey(KeyCode.Y);
        Run(0.2f);
        Assert.InRange(go.transform.position.y, 2f, 4f);
    }

    [Fact]
    public void FreezePositionUndoesMoves()
    {
        GameObject go = Make("Frozen", new Vector3(1, 2, 3));
        go.AddComponent<FreezePosition>();
        go.SetActive(true);
        // The first frame lets the component take (1, 2, 3) as its place. The move to (5, 5, 5) is
        // undone by the following frame.
        EngineHost.RunFrame();
        go.transform.position = new Vector3(5, 5, 5);
        EngineHost.RunFrame();
        Assert.Equal(new Vector3(1, 2, 3), go.transform.position);
    }

    [Fact]
    public void TriggerCollidersEnableGravityDestroyParentsAndRecolour()
    {
        // The three trigger pairs sit 10 units apart on x, so each body touches only its own
        // trigger.
        GameObject zone = Make("Zone", Vector3.zero);
        zone.AddComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<GravityEnabledCollider>();
        GameObject floating = Make("Floating", new Vector3(0, 0.2f, 0));
        floating.AddComponent<BoxCollider>();
        floating.AddComponent<Rigidbody>().useGravity = false;

        GameObject sink = Make("Sink", new Vector3(10, 0, 0));
        sink.AddComponent<BoxCollider>().isTrigger = true;
        sink.AddComponent<ObstacleDestroyCollider>();
        GameObject parent = Make("ObstacleParent", new Vector3(10, 0.3f, 0));
        GameObject child = Make("ObstacleChild", new Vector3(10, 0.3f, 0), parent.transform);
        child.AddComponent<BoxCollider>();
        child.AddComponent<Rigidbody>().isKinematic = true;
        // The child is switched on now, but it stays inactive in the hierarchy until its parent is
        // activated below, so it enters the trigger together with the rest.
        child.SetActive(true);

        GameObject painted = Make("Painted", new Vector3(20, 0, 0));
        painted.AddComponent<BoxCollider>().isTrigger = true;
        var collided = painted.AddComponent<collided>();
        collided.mesh = painted.AddComponent<MeshRenderer>();
        GameObject ball = Make("Ball", new Vector3(20, 0.3f, 0));
        ball.AddComponent<BoxCollider>();
        ball.AddComponent<Rigidbody>().isKinematic = true;

        foreach (GameObject go in new[] { zone, floating, sink, parent, painted, ball }) go.SetActive(true);
        Run(0.1f);
        Assert.True(floating.GetComponent<Rigidbody>().useGravity);
        // Unity's overloaded equality makes a destroyed object compare equal to null. This shows
        // that the child's parent was removed, not the child itself.
        Assert.True(parent == null);
        // The painted material now matches blue in its blue channel and has no red.
        Assert.Equal(Color.blue.b, collided.mesh.material.color.b);
        Assert.Equal(0f, collided.mesh.material.color.r);
    }

    [Fact]
    public void ParticlesStartOneByOneAndWrapAroundOffScreen()
    {
        GameObject cameraObject = Make("ParticlesCamera", Vector3.zero);
        var references = cameraObject.AddComponent<ReferenceManager>();
        references.Camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<GameManager>();
        GameObject managerObject = Make("Particles", Vector3.zero);
        var manager = managerObject.AddComponent<ParticlesManager>();
        // With Delay 1 and two scrollers, after 0.05 s exactly one has left its start (moved back
        // past z -13.9 or off x 0). After another 1.2 s, both have wrapped into x between -17 and
        // -12.
        manager.Delay = 1;
        var scrollers = new List<ParticlesScroller>();
        for (int i = 0; i < 2; i++)
        {
            GameObject go = Make("Particle" + i, new Vector3(0, 0, -13.9f));
            go.AddComponent<TrailRenderer>();
            scrollers.Add(go.AddComponent<ParticlesScroller>());
        }
        manager.ParticlesScroller = new List<ParticlesScroller>(scrollers);
        // Every root is switched on in one pass, camera included, so the scrollers find the camera
        // objects already active.
        foreach (GameObject go in m_Roots.ToArray()) go.SetActive(true);
        Run(0.05f);
        Assert.Single(scrollers, s => s.transform.position.z < -13.9f || s.transform.position.x != 0);
        Run(1.2f);
        Assert.All(scrollers, s => Assert.InRange(s.transform.position.x, -17f, -12f));
    }

    [Fact]
    public void RecordRewindsWhatItRecordedOnU()
    {
        GameObject go = Make("Recorder", Vector3.zero);
        GameObject child = Make("RecorderChild", Vector3.zero, go.transform);
        child.SetActive(true);
        var record = go.AddComponent<Record>();
        record.childs = new[] { child.transform };
        go.SetActive(true);
        // The direction signal is raised before the ten moves. After U and one second, both
        // transforms are back at their zero start and the recorded list is empty, so rewinding
        // also uses up what was recorded.
        SignalProvider.OnInputReceived.InvokeSafe(Enums.eDirection.Left);
        for (int i = 1; i <= 10; i++)
        {
            go.transform.position = new Vector3(i, 0, 0);
            child.transform.localPosition = new Vector3(0, i, 0);
            EngineHost.RunFrame();
        }
        EngineHost.PressKey(KeyCode.U);
        Run(1f);
        Assert.Equal(Vector3.zero, go.transform.position);
        Assert.Equal(Vector3.zero, child.transform.localPosition);
        Assert.Empty(record.RecordedTransforms);
    }

    [Fact]
    public void RotateAroundPivotRollsOnArrowsAndSnapsOnC()
    {
        GameObject go = Make("Roller", Vector3.zero);
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<RotateAroundPivot>();
        go.SetActive(true);
        // A right-arrow roll takes 0.4 s at most and ends one unit along x, turned to 270 degrees
        // about z. Then, from the offset (1.2, 0.4, 0.1), C snaps back to (1, 0, 0) within a
        // single frame.
        EngineHost.PressKey(KeyCode.RightArrow);
        Run(0.4f);
        Assert.Equal(new Vector3(1, 0, 0), go.transform.position);
        Assert.Equal(270f, go.transform.eulerAngles.z, 2);
        go.transform.position = new Vector3(1.2f, 0.4f, 0.1f);
        EngineHost.PressKey(KeyCode.C);
        EngineHost.RunFrame();
        Assert.Equal(new Vector3(1, 0, 0), go.transform.position);
    }

    [Fact]
    public void RotatorSpinsAtItsSpeed()
    {
        GameObject go = Make("Spinner", Vector3.zero);
        var rotator = go.AddComponent<Rotator>();
        rotator.Axis = Vector3.up;
        go.SetActive(true);
        Run(0.5f);
        // No speed is set, so the default applies. 43 to 46 degrees after 0.5 s means about 90
        // degrees per second about the set axis.
        Assert.InRange(go.transform.eulerAngles.y, 43f, 46f);
    }

    [Fact]
    public void ShadowIsPlacedOnThePlatformBelow()
    {
        // A default BoxCollider is one unit tall, so the platform centred at y -2 has its top at
        // -1.5. The shadow clone is parented to that platform and placed at -1.49, just above the
        // surface.
        GameObject platform = Make("ShadowPlatform", new Vector3(0, -2, 0));
        platform.layer = LayerMask.NameToLayer("Platform");
        platform.AddComponent<BoxCollider>();
        GameObject prefab = Make("ShadowPrefab", Vector3.zero);
        GameObject caster = Make("Caster", Vector3.zero);
        caster.AddComponent<ShadowScript>().Prefab = prefab;
        platform.SetActive(true);
        caster.SetActive(true);
        EngineHost.RunFrame();
        Transform shadow = platform.transform.GetChild(0);
        Assert.Equal("ShadowPrefab(Clone)", shadow.name);
        Assert.Equal(new Vector3(0, -1.49f, 0), shadow.position);
    }

    [Fact]
    public void SetRenderQueueGivesTheRendererItsQueue()
    {
        GameObject go = Make("Queued", Vector3.zero);
        var renderer = go.AddComponent<MeshRenderer>();
        go.AddComponent<SetRenderQueue>();
        go.SetActive(true);
        // The material instance the renderer holds gets queue 3000, while the shared material
        // keeps 2000.
        Assert.Equal(3000, renderer.materials[0].renderQueue);
        Assert.Equal(2000, renderer.sharedMaterial.renderQueue);
    }

    [Fact]
    public void TriggerMovementGoesUpAndBackWithItsCallbacks()
    {
        GameObject go = Make("Gate", Vector3.zero);
        var gate = go.AddComponent<TriggerMovement>();
        gate.YDestination = 3;
        gate.Duration = 0.5f;
        go.SetActive(true);
        EngineHost.RunFrame();
        // The first Execute raises the object to YDestination 3 over Duration 0.5 and marks it
        // activated. The second Execute lowers it to 0, clears the flag, and calls the second
        // callback once the move ends.
        gate.Execute();
        Run(0.6f);
        Assert.True(gate.IsActivated);
        Assert.Equal(3f, go.transform.position.y, 3);
        bool deactivated = false;
        gate.Execute(null, () => deactivated = true);
        Run(0.6f);
        Assert.True(deactivated);
        Assert.False(gate.IsActivated);
        Assert.Equal(0f, go.transform.position.y, 3);
    }

    /// <summary>
    /// Counts how often the tween is built. Each build stores a linear one-second move to x 4 in
    /// the owner's Tween.
    /// </summary>
    sealed class Slide : ITweenable
    {
        public TweenExtended Extended;
        public Transform Target;
        public int Built;

        public void OnTweenPlay()
        {
            Built++;
            Extended.Tween = Target.DOMoveX(4, 1).SetEase(Ease.Linear);
        }
    }

    [Fact]
    public void TweenExtendedBuildsOnceThenPlaysForward()
    {
        GameObject go = Make("Slider", Vector3.zero);
        go.SetActive(true);
        var slide = new Slide { Target = go.transform };
        slide.Extended = new TweenExtended(slide);
        // The first PlayTween builds the tween (Built becomes 1), and it runs halfway. It then
        // plays backwards for 0.2 s. The next PlayTween reuses the same tween and runs it forward
        // to x 4, so Built stays 1. PlayTween(true) forces a rebuild, so Built becomes 2.
        slide.Extended.PlayTween();
        Run(0.5f);
        slide.Extended.Tween.PlayBackwards();
        Run(0.2f);
        slide.Extended.PlayTween();
        Run(1f);
        Assert.Equal(1, slide.Built);
        Assert.Equal(4f, go.transform.position.x, 3);
        slide.Extended.PlayTween(true);
        Assert.Equal(2, slide.Built);
    }

    [Fact]
    public void CanvasSplashFadesItsImageThenItsGroupAndHides()
    {
        GameObject go = Make("Splash", Vector3.zero);
        var group = go.AddComponent<CanvasGroup>();
        var splash = go.AddComponent<CanvasSplash>();
        splash.SplashImage = go.AddComponent<Image>();
        go.SetActive(true);
        // By 1.6 s the image alpha is 0 while the group is still over half visible and the object
        // is active. By 3.0 s the group alpha is 0 and the object is switched off.
        Run(1.6f);
        Assert.Equal(0f, splash.SplashImage.color.a, 3);
        Assert.True(group.alpha > 0.5f);
        Assert.True(go.activeSelf);
        Run(1.4f);
        Assert.Equal(0f, group.alpha, 3);
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void GameLoaderLoadsGameWithItsSliderFollowing()
    {
        // Maps the scene name "Game" to a factory, so the loader's load produces an object the
        // test can find.
        EngineHost.RegisterScene("Game", () => new GameObject("LoadedGame"));
        GameObject go = Make("GameLoader", Vector3.zero);
        var loader = go.AddComponent<GameLoader>();
        loader.Slider = go.AddComponent<Slider>();
        go.SetActive(true);
        var values = new List<float>();
        // The slider is read after each of five frames. The values must reach 0.9 and never fall,
        // and by then the loaded scene's object exists.
        for (int i = 0; i < 5; i++)
        {
            EngineHost.RunFrame();
            values.Add(loader.Slider.value);
        }
        Assert.Contains(0.9f, values);
        Assert.Equal(values, values.OrderBy(v => v));
        Assert.NotNull(GameObject.Find("LoadedGame"));
    }
}
