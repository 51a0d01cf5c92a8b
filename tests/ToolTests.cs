/*
 * Tests two standalone helpers: a material cache keyed by shader name, and a wheel controller that
 * spins a rigidbody from the arrow keys and writes a motion amount to its renderer's material.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class ToolTests : GameTest
{
    [Fact]
    public void MaterialFactoryCachesOneMaterialPerShaderUntilDispose()
    {
        const string bloom = "Hidden/Post FX/Bloom";
        var factory = new MaterialFactory();
        // Get throws until a shader with that name has been added.
        Assert.Throws<ArgumentException>(() => factory.Get(bloom));
        Shader.Add(bloom);
        Shader.Add("Uber");
        Material m = factory.Get(bloom), uber = factory.Get("Uber");
        Assert.Same(m, factory.Get(bloom));
        Assert.Same(Shader.Find(bloom), m.shader);
        Assert.Equal("PostFX - Bloom", m.name);
        Assert.Equal("PostFX - Uber", uber.name);
        Assert.Equal(HideFlags.DontSave, m.hideFlags);
        // Dispose destroys the cached materials, which compare equal to null a frame later. The
        // next Get builds a new material.
        factory.Dispose();
        Frames(1);
        Assert.True(m == null && uber == null);
        Material again = factory.Get(bloom);
        Assert.True(again != null && !ReferenceEquals(again, m));
    }

    [Fact]
    public void WheelSpinsWithArrowsAndSetsClampedMotionAmount()
    {
        var wheel = new GameObject("Wheel", typeof(Rigidbody), typeof(MeshRenderer));
        var renderer = wheel.GetComponent<MeshRenderer>();
        var controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 50;
        controller.motionVectorRenderer = renderer;
        var body = wheel.GetComponent<Rigidbody>();

        Key(KeyCode.UpArrow, true);
        Run(0.5f);
        // Acceleration 50 for 0.5 s gives -25 around x, and the motion amount reads 0.25, the
        // negated speed divided by 100. The spin then caps at -100.
        Assert.InRange(body.angularVelocity.x, -25.1f, -24.9f);
        Assert.Equal(0.25f, renderer.material.GetFloat("_MotionAmount"));
        Run(2.5f);
        Assert.Equal(-100f, body.angularVelocity.x, 3);

        Key(KeyCode.UpArrow, false);
        Key(KeyCode.DownArrow, true);
        Run(1.9f);
        // Braking from -100 for 1.9 s leaves -5, giving 0.05. At +100 the motion amount is clamped
        // to -0.25.
        Assert.InRange(body.angularVelocity.x, -5.1f, -4.9f);
        Assert.Equal(0.05f, renderer.material.GetFloat("_MotionAmount"), 4);
        Run(2.5f);
        Assert.Equal(100f, body.angularVelocity.x, 3);
        Assert.Equal(-0.25f, renderer.material.GetFloat("_MotionAmount"));
    }
}
