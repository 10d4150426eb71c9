/*
 * Tests AudioManager and Effect against prefab bundles in the test world. An AudioManager built on
 * a car puts its listener on whichever object CreateListener is given and its audio sources on the
 * car. It loads a clip by path asynchronously, then plays, stops and destroys it by the same path.
 * An Effect instantiates a prefab under each point, inactive until Play, and reuses a copy already
 * found under a point instead of loading again.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AudioEffectTests
{
    [Fact]
    public void CreateAudioLoadsTheClipOntoASourceThatPlaysStopsAndIsDestroyed()
    {
        World.New();
        World.Manifest();
        World.Bundle("audio/enginel3", "asset EngineL3 AudioClip");
        World.StartApp();
        GameObject car = new GameObject("Car");
        AudioManager mgr = new AudioManager(car);
        GameObject camera = new GameObject("Camera");
        mgr.CreateListener(camera);
        Assert.Equal(new[] { true, false }, new[] { camera.GetComponent<AudioListener>() != null, car.GetComponent<AudioListener>() != null });

        CreateAudioResult got = null;
        Audio audio = mgr.CreateAudio("Audio/EngineL3", null, r => got = r, "engine");
        // A second request for a path that is still loading gives null rather than a second Audio.
        Assert.Null(mgr.CreateAudio("Audio/EngineL3", null, r => { }, null));
        Assert.True(Engine.RunUntil(() => got != null, 30));

        Assert.Equal(new object[] { "engine", "EngineL3", false }, new object[] { got.Param, audio.Source.clip.name, audio.Source.isPlaying });
        Assert.Same(car.GetComponent<AudioSource>(), audio.Source);
        mgr.PlayAudio("Audio/EngineL3");
        Assert.True(audio.Source.isPlaying);
        mgr.StopAudio("Audio/EngineL3");
        Assert.False(audio.Source.isPlaying);
        mgr.DestoryAudio("Audio/EngineL3");
        World.Frames(1);
        // Checked with == because a destroyed component counts as null through Unity's Object
        // equality, which Assert.Null does not use.
        Assert.True(audio.Source == null);
        Assert.Null(mgr.GetAudio("Audio/EngineL3"));

        new AudioManager().CreateListener(car);
        Assert.NotNull(car.GetComponent<AudioListener>());
    }

    /// <summary>
    /// Finds each named child of the car or creates it, so a later call with the same names returns
    /// the same points.
    /// </summary>
    static List<Transform> Points(GameObject car, params string[] names)
    {
        List<Transform> points = new List<Transform>();
        foreach (string n in names)
        {
            Transform t = car.transform.Find(n);
            points.Add(t != null ? t : Utility.Instance.CreateGameObject(car.transform, n).transform);
        }
        return points;
    }

    static void Fx()
    {
        World.New();
        World.Manifest();
        // The prefab's root and its Sparks child each carry a ParticleSystem, which is why Play is
        // expected to start two.
        World.Bundle("effect/fx_fire", "asset FX_Fire GameObject", ". 0,0,0 Animator ParticleSystem", "Sparks 0,1,0 ParticleSystem");
        World.StartApp();
    }

    [Fact]
    public void EffectLoadsThePrefabOntoEachPointPlaysStopsAndDestroysIt()
    {
        Fx();
        GameObject car = new GameObject("Car");
        AsyncResult got = null;
        Effect fx = new Effect("Effect/FX_Fire", Points(car, "L", "R"), 1f, r => got = r, "fire");
        Assert.True(Engine.RunUntil(() => got != null, 30));

        Assert.Equal("fire", got.Param);
        GameObject left = car.transform.Find("L/FX_Fire").gameObject;
        Assert.Same(fx.FxObjects[0], left);
        Assert.Same(fx.FxObjects[1], car.transform.Find("R/FX_Fire").gameObject);
        Assert.False(left.activeSelf);

        fx.Play();
        Assert.True(left.activeSelf);
        Assert.All(left.GetComponentsInChildren<ParticleSystem>(), p => Assert.True(p.isPlaying));
        Assert.Equal(2, left.GetComponentsInChildren<ParticleSystem>().Length);
        fx.Stop();
        Assert.False(left.activeSelf);
        // The true argument includes inactive objects; the effect is inactive after Stop, so
        // without it the list would be empty and the check would pass with nothing tested.
        Assert.All(left.GetComponentsInChildren<ParticleSystem>(true), p => Assert.False(p.isPlaying));
        fx.Destory();
        World.Frames(1);
        Assert.Null(car.transform.Find("L/FX_Fire"));
        Assert.Null(car.transform.Find("R/FX_Fire"));
    }

    [Fact]
    public void AnEffectAlreadyOnAPointIsReusedAndClonedToTheOthersAtOnce()
    {
        Fx();
        GameObject car = new GameObject("Car");
        AsyncResult first = null, second = null;
        new Effect("Effect/FX_Fire", Points(car, "L"), 1f, r => first = r, null);
        Assert.True(Engine.RunUntil(() => first != null, 30));

        Effect fx = new Effect("Effect/FX_Fire", Points(car, "L", "R"), 1f, r => second = r, null);
        // Already set when the constructor returns: FX_Fire under L is reused and cloned under R
        // without a load, so the callback runs synchronously.
        Assert.NotNull(second);
        Assert.Same(car.transform.Find("L/FX_Fire").gameObject, fx.FxObjects[0]);
        Assert.Equal("FX_Fire", fx.FxObjects[1].name);
        Assert.Same(car.transform.Find("R"), fx.FxObjects[1].transform.parent);
        Effect gap = new Effect("Effect/FX_Fire", new List<Transform> { null, car.transform.Find("L") }, 1f, r => { }, null);
        Assert.Equal(new[] { null, fx.FxObjects[0] }, gap.FxObjects);

        Effect copies = new Effect(fx.FxObjects[0], Points(car, "R"), -1);
        Effect own = new Effect(fx.FxObjects[0], -1);
        copies.Play();
        // R now holds both the clone made for fx and the one made for copies.
        Assert.Equal(2, car.transform.Find("R").childCount);
        Assert.True(copies.FxObjects[0].activeSelf);
        Assert.Same(fx.FxObjects[0], own.FxObjects[0]);
    }
}
