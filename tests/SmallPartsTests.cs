using UnityEngine;
using Xunit;

/// <summary>J34: the small parts of the UI library, attached as a scene would.</summary>
public class SmallPartsTests : SceneTest
{
    [Fact]
    public void SelfDestructionRemovesItsObjectAfterTheFirstFrame()
    {
        GameObject go = null;
        Engine.LoadScene(() => { go = new GameObject("Temp"); go.AddComponent<SelfDestruction>(); });
        Assert.NotNull(GameObject.Find("Temp"));
        Step();
        Assert.True(go == null);
        Assert.Null(GameObject.Find("Temp"));
    }

    [Fact]
    public void UndoRedoBufferWalksBackAndForth()
    {
        UndoRedoBuffer buffer = new UndoRedoBuffer();
        buffer.Add("a");
        buffer.Add("b");
        buffer.Add("c");
        Assert.True(buffer.CanUndo);
        Assert.Equal("b", buffer.Undo());
        Assert.Equal("a", buffer.Undo());
        Assert.False(buffer.CanUndo);
        Assert.Equal("b", buffer.Redo());
        buffer.Add("d");
        Assert.False(buffer.CanRedo);
        Assert.Equal("b", buffer.Undo());
    }
}
