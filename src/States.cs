/*
 * Declares the shared state and option enums for game flow, screens, transitions, menu
 * highlighting and character modes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    enum GameState { PlayGame, Battle, Upgrades, Menu, SplashScreen, StartGame, NewGame }
    enum ScreenState { Active, TransitionIn, TransitionOut, Hiding}
    enum Transition {FadeToBlack, SlideComponents, FadeOpacity, None}
    enum SelectionType { OpacityFlash, ScaleFlash, ChangeTint, ChangeScale, AddFrame, ReplacePicture, None}
    public enum Mode { idle, walk, attack, die, walkAttack }
    /// <summary>
    /// Screen code indexes the screen manager's list with these values, as in
    /// screens[(int)Screens.MainMenu], so each must equal its screen's position there.
    /// </summary>
    enum Screens { GamePause, LevelEnd, Upgrades1, Upgrades2, Upgrades3, Upgrades4, MainMenu, Logo, Splash, NewGame, EmptyScreen, GameOver, Instructions, GameEnd, SelectLevel, Credits}
}
