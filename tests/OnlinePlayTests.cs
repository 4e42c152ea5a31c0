using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class OnlinePlayTests : SceneTest
{
    private readonly ITestOutputHelper o;
    public OnlinePlayTests(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Explore()
    {
        Load("StartMenu");
        Play("seed 1\ntype NameIF Bob\nclick NetBtn\nwait 1\nclick CreateLobbyBtn\nwait 1\nclick ReadyBtn\nwait 4");
        o.WriteLine(Play("show"));
        o.WriteLine(Play("where Player(Clone)"));
        foreach (var go in Engine.Objects.Where(g => g != null && g.activeInHierarchy && g.transform.parent == null)) o.WriteLine(go.name + " " + go.tag + " " + go.transform.position);
        o.WriteLine("errors " + Debug.ErrorCount);
    }
}
