using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EnergyTests
{
    [Fact]
    public void EnergyStaysBetweenZeroAndHundredAndSliderFollows()
    {
        EngineHost.Reset();
        Slider slider = null;
        EnergySystem energy = null;
        EngineHost.Build(() =>
        {
            slider = Kit.Slider("Energy", null);
            energy = Kit.Add<EnergySystem>("Boat");
            energy.energySlider = slider;
        });
        EngineHost.Step();

        Assert.Equal(50f, energy.CurrentEnergy);
        Assert.Equal(100f, slider.maxValue);
        energy.SetEnergy(150f);
        EngineHost.Step();
        Assert.Equal(100f, energy.CurrentEnergy);
        Assert.Equal(100f, slider.value);
        energy.SetEnergy(-5f);
        EngineHost.Step();
        Assert.Equal(0f, energy.CurrentEnergy);
        Assert.Equal(0f, slider.value);
    }
}
