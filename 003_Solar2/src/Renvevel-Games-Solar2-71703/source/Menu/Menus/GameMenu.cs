using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public delegate void SelectedOptionChanged(int newSelectedOption);
    public delegate void RespawnPlayerFunction();
    public delegate void SeedSystem(Vector2 position);
    public delegate Orbit SpawnBodyInFiringMechanism(Body parent);

    public enum SpawnMode
    {
        Off,
        PerPress,
        HoldDown,
        PerPressShoot,
        HoldDownShoot,
    }
}
