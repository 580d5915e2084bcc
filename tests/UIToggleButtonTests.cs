using UnityEngine;
using Xunit;

/// <summary>
/// Toggle buttons: a click flips them and raises onCheck, unless their onClick sets them.
/// </summary>
public class UIToggleButtonTests : MainSceneTest
{
    [Fact]
    public void AClickFlipsTheToggleAndRaisesOnCheck()
    {
        StartMain();
        Type("click UI Root/Windows/Home/Settings");
        UIToggleButton hotkeys = Find<UIToggleButton>("UI Root/Windows/Settings/Hotkeys");
        bool? checkedValue = null;
        hotkeys.onCheck += value => checkedValue = value;

        Type("click UI Root/Windows/Settings/Hotkeys");

        Assert.False(hotkeys.IsChecked);
        Assert.False(checkedValue);
        Assert.Equal(SelectedState.Deselected, hotkeys.SelectedState);
    }

    [Fact]
    public void AToggleWithOnClickIsLeftToItsHandler()
    {
        StartMain();
        Type("click UI Root/Windows/Home/Controller");
        UIToggleButton[] firmware = Find<ControllerWindow>("UI Root/Windows/Controller").firmwareButtons;
        Assert.True(firmware[1].IsChecked);

        // The handler ignores a click on the checked button, and checks the other one.
        Type("click UI Root/Windows/Controller/Firmware 2.0");
        Assert.True(firmware[1].IsChecked);
        Type("click UI Root/Windows/Controller/Firmware 1.0");
        Assert.True(firmware[0].IsChecked);
        Assert.False(firmware[1].IsChecked);
    }
}
