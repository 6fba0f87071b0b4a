/*
 * Holds the game's dialogue as static jagged string arrays. Each inner array is one conversation,
 * which TextManager.setSentences takes whole and shows one sentence at a time, moving on when
 * Fire1 is pressed. TutorialText holds sixteen conversations addressed by index, several of which
 * repeat a single prompt line on its own. DevText holds the one message MinibossManager shows in
 * the exit corridor after the boss is beaten.
 */
using UnityEngine;

/// <summary>
/// Because these are public static fields, every caller gets the same array instances, and
/// TextManager keeps the reference it is given rather than a copy, so changing an element changes
/// what later conversations show; an index past the end throws IndexOutOfRangeException.
/// </summary>
public static class TextRepository
{
    //Text on floor 0
    public static string[][] TutorialText = new string[][]
    {
        new string[]
        {
            "Hello there! Did it work? Hellooooo?",
            "Hmm.. no way to tell if this is getting through.",
            "Hey! If you can hear me, you should find yourself in a room with a hallway to your right.",
            "Use WASD to walk through it."
        },
        new string[]
        {
            "Wait! There's a patrol guard in this room.",
            "Find cover and try to make it to the next room without him noticing you."
        },
        new string[]
        {
            "Try to avoid the patrol guard's line of sight."
        },
        new string[]
        {
            "Crap, right, the doors will be locked.",
            "You’ll have to gun down everybody in this room for the doors to open.",
            "Please tell me you have that pistol with you.",
            "Remember your training. LEFT-CLICK to shoot. R to reload."
        },
        new string[]
        {
            "Is he dead yet? If he's dead, the doors should've opened."
        },
        new string[]
        {
            "I don’t think there’s any cover in this next room…",
            "But you can make your own.",
            "Hold RIGHT CLICK on the crates to move them in front of you."
        },
        new string[]
        {
            "Hold RIGHT CLICK on the crates to make your own cover."
        },
        new string[]
        {
            "They should be getting here any second...",
        },
        new string[]
        {

            "Up top! There should be an explosive barrel!",
            "Hold RIGHT CLICK to fling it right into the guards!",
        },
        new string[]
        {

            "Ah, those things are super useful.",
            "Fling 'em or shoot at them to get them to explode.",
            "Anyway, I think you can keep going now.",
        },
        new string[]
        {

            "Okay, there should be a wall up ahead.",
            "Shouldn't be a problem for you, though.",
            "You should be able to teleport right through them.",
            "Use F to teleport towards your cursor.",
        },
        new string[]
        {

            "No cover in this room...",
            "But your weapon has a special ability.",
            "Press Q to send an exploding laser into that group of guards.",
        },
        new string[]
        {

            "Press Q to send an exploding laser into that group of guards.",
        },
        new string[]
        {
            "Now if you keep going, you should find yourself...",
            "... ...at a dead end.",
            "Right... sorry, bud. I seem to have mixed up my directions.",
            "You could walk all the way back, Or you could save some time and teleport back.",
            "Press 1 to teleport back to the start."
        },
        new string[]
        {

            "Hah, sorry to waste your time... totally wasn't planned.",
            "The correct hallway should be the LEFT one.",
        },
        new string[]
        {

            "There should be a staircase up ahead. It'll take you to the next floor.",
            "Try to get as far as you can.",
            "From here on out though, using your abilities will cost mana.",
            "Be mindful of your health to the top left and mana at the bottom of your screen.",
            "Good luck, my student."
        }
    };
    /// <summary>
    /// Holds a single conversation, and MinibossManager reads DevText[0], so this entry must stay
    /// at index 0. Each string is typed out letter by letter at TextManager.letterSpeed, so a
    /// sentence's length sets how long it takes to appear.
    /// </summary>
    public static string[][] DevText = new string[][]
    {
        new string[]
        {
            "Congrats! You've reached the end of the game (so far).",
            "This game is currently in early development, so hopefully there's a lot more to come.",
            "For now, you can try to get to the highest floor possible.",
            "Check back on game-updates.example for regular updates :D",
        }
    };
}
