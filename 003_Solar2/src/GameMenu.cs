using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public delegate void SelectedOptionChanged(int newSelectedOption);
#if RESPAWN_DELEGATE_IN_GAMEMENU // also declared in Player.cs; one copy is built
    public delegate void RespawnPlayerFunction();
#endif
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
