using System.Reflection;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void Spin_TurnsRotateVecTimesTheSecondsRun()
    {
        Engine.buildScene = _ => { };
        Engine.Load(0);
        var spin = new GameObject("Spin").AddComponent<Spin>();
        typeof(Spin).GetField("rotateVec", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(spin, new Vector3(0, 90, 0));
        for (int n = 0; n < 5; n++) Engine.Frame(0.1f);
        Assert.True(Quaternion.Angle(spin.transform.rotation, Quaternion.Euler(0, 45, 0)) < 0.1f);
    }
}
