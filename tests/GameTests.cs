/*
 * Plays the game as xUnit facts by feeding typed commands to one Program per test and matching the
 * returned screen text with regular expressions. Each test class instance clears held keys and
 * seeds Unity's random generator, so shop offers and enemy picks repeat run to run. The held keys
 * and the random state are static, so parallel runs are turned off. Play returns only the screen
 * after the last command. Win, StartAndWin and Buy build on Play, and Board, Angle and Spin read
 * positions and rotations from the board lines.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of shared/jobs.md, played through the start program's own scene and commands as a player types them.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new GameTests for every fact, so each test starts with its own Program.
    /// </summary>
    private readonly Program game;

    public GameTests()
    {
        // Keys held in one test would otherwise carry into the next, because held is static.
        Input.held.Clear();
        // The fixed seed makes Buy's search and the enemy tiers come out the same on every run.
        UnityEngine.Random.InitState(3);
        game = new Program();
    }

    /// <summary>
    /// Every command runs in order and each screen but the last is dropped. Called with no
    /// commands, Last throws.
    /// </summary>
    private string Play(params string[] commands) => commands.Select(game.Run).ToList().Last();

    // Battles board enemy N to its end and carries on.
    private string Win(int enemy) => Play("hit Point " + enemy, "wait 8", "continue");

    // Starts a game and wins that many battles, against board enemies 1, 2 and 3, for money to spend.
    private void StartAndWin(int battles)
    {
        // The five-second wait lets the three board enemies appear, since they are present by then
        // but not at 2.9 s.
        Play("start", "wait 5");
        // Only enemies 1 to 3 exist at the start, so more than three battles would hit a Point 4
        // that is not there.
        for (int enemy = 1; enemy <= battles; enemy++)
        {
            Win(enemy);
        }
    }

    // Goes to the shop, again after its 15 s away where need be, and buys the item of that name.
    private string Buy(string shop, string item)
    {
        // Each failed visit costs exit plus the 15 s the shop stays away, and five failed visits
        // give up.
        for (int visit = 0; visit < 5; visit++)
        {
            Play("hit " + shop);
            for (int n = 1; n <= 3; n++)
            {
                // The trailing newline keeps a name from matching a longer name that starts with
                // it.
                if (Play("look " + n).Contains("shopItemNameText: " + item + "\n"))
                {
                    return Play("buy " + n);
                }
            }
            Play("exit", "wait 15");
        }
        // Reached only when no visit offered the item.
        throw new Exception(item + " is not offered");
    }

    /// <summary>
    /// Takes the current health, the number before the slash. It throws FormatException when the
    /// screen has no health text.
    /// </summary>
    private static int Health(string screen) => int.Parse(Regex.Match(screen, @"playerHealthText: (\d+)").Groups[1].Value);

    /// <summary>
    /// Groups are 1 the type in brackets, 2 an optional sprite, 3 an optional spin, 4 x and 5 y.
    /// For "bomb (Bomb) bomb at (1, 0)" they are Bomb, bomb, empty, 1 and 0. The name goes into the
    /// pattern unescaped.
    /// </summary>
    private static Match Board(string screen, string name) => Regex.Match(screen, name + @" \((\w+)\)(?: (\w+))?(?: spin (-?\d+))? at \((\S+), (\S+)\)");

    /// <summary>
    /// Degrees from the positive x axis, between -180 and 180. For example, a position of (0, 2)
    /// gives 90.
    /// </summary>
    private static double Angle(Match board) => Math.Atan2(double.Parse(board.Groups[5].Value), double.Parse(board.Groups[4].Value)) * 180 / Math.PI;

    /// <summary>
    /// When the line has no spin, the group is empty and int.Parse throws.
    /// </summary>
    private static int Spin(string screen, string flipper) => int.Parse(Board(screen, flipper).Groups[3].Value);

    [Fact]
    public void StartPlacesBallFillsStatsAndBringsTheBoard()
    {
        Assert.Contains("[startButton]", game.Screen());
        string screen = Play("start");
        Assert.DoesNotContain("[startButton]", screen);
        Assert.Contains("ball(Clone) spin 0 at (2.50, -3.00)", screen);
        Assert.Contains("playerHealthBar: 100/100", screen);
        Assert.Contains("playerHealthText: 100/100", screen);
        Assert.Contains("attackText: Attack: 1", screen);
        Assert.Contains("moneyText: Money: 0g", screen);
        Assert.Contains("expText: EXP: 0/10", screen);
        // The treasure and enemies are still absent at 2.9 s and appear between 2.9 s and 3.1 s.
        screen = Play("wait 2.9");
        Assert.DoesNotContain("(Treasure)", screen);
        Assert.DoesNotContain("(Point)", screen);
        screen = Play("wait 0.2");
        Assert.Contains("treasure (Treasure)", screen);
        Assert.Contains("bomb (Bomb) bomb", screen);
        // After five seconds there are three Point enemies, each with a tier-1 walking sprite in
        // frame a or b.
        Assert.Equal(3, Regex.Matches(Play("wait 2"), @"\(Point\) enemy\w+1[ab]").Count);
    }

    [Fact]
    public void FlippersTurnWithTheirKeysOnlyInPlay()
    {
        // A held before start leaves the flipper unturned. A stays held through start for the next
        // check.
        Assert.Equal(0, Spin(Play("hold A", "wait 1"), "left"));
        string before = Play("start");
        string after = Play("wait 1");
        // Over one second with A held, the left flipper gains 200 and the right 100. D held
        // instead turns them back by 100 and 200.
        Assert.Equal(200, Spin(after, "left") - Spin(before, "left"));
        Assert.Equal(100, Spin(after, "right") - Spin(before, "right"));
        before = Play("release A", "hold D");
        after = Play("wait 1");
        Assert.Equal(-100, Spin(after, "left") - Spin(before, "left"));
        Assert.Equal(-200, Spin(after, "right") - Spin(before, "right"));
    }

    [Fact]
    public void BoardEnemiesWalkTheirRingAndTheBombTheOtherWay()
    {
        string before = Play("start", "wait 5");
        string after = Play("wait 1");
        for (int i = 1; i <= 3; i++)
        {
            Match enemy = Board(after, "boardEnemyImage" + i);
            double x = double.Parse(enemy.Groups[4].Value), y = double.Parse(enemy.Groups[5].Value);
            // Precision 1 rounds to one decimal, so each enemy sits on a ring of radius 2.
            Assert.Equal(2, Math.Sqrt(x * x + y * y), 1);
            // Adding 360 before the modulo keeps the difference in 0 to 360. For example, an angle
            // going from 170 to -160 gives -160 - 170 + 360 = 30 degrees in one second.
            Assert.Equal(30, (Angle(enemy) - Angle(Board(before, "boardEnemyImage" + i)) + 360) % 360, 0);
            // Enemy i is followed 120 degrees later by enemy i%3+1, so 3 wraps to 1.
            Assert.Equal(120, (Angle(Board(after, "boardEnemyImage" + (i % 3 + 1))) - Angle(enemy) + 360) % 360, 0);
            // The ring turns counterclockwise, so the upper right quadrant walks up, the upper
            // left walks left, and so on.
            string walk = y > 0 ? (x > 0 ? "Up" : "Left") : (x < 0 ? "Down" : "Right");
            Assert.StartsWith("enemy" + walk + "1", enemy.Groups[2].Value);
        }
        // 300 is -60 taken modulo 360, so the bomb turns 60 degrees a second the other way.
        Assert.Equal(300, (Angle(Board(after, "bomb")) - Angle(Board(before, "bomb")) + 360) % 360, 0);
    }

    [Fact]
    public void WinningABattlePaysAndRespawnsTheEnemy()
    {
        string screen = Play("start", "wait 5", "hit Point 1");
        Assert.Contains("battleEnemyImage enemy1", screen);
        Assert.Contains("battleEnemyHealthBar: 5/5", screen);
        // The board stands still while a battle runs.
        Assert.Equal(Board(screen, "boardEnemyImage2").Value, Board(Play("wait 1"), "boardEnemyImage2").Value);
        screen = Play("wait 7");
        // At 8 s after the hit the battle is won: 10g and 1 EXP at multiplier 1, and health is 95.
        Assert.Contains("leftNotificationText: Gained 10g!\nGained 1 EXP!", screen);
        Assert.Contains("playerHealthText: 95/100", screen);
        Assert.Contains("[continueButton]", screen);
        Assert.DoesNotContain("boardEnemyImage1", screen);
        Assert.DoesNotContain("battleEnemy", screen);
        screen = Play("continue", "wait 0.2");
        Assert.DoesNotContain("[continueButton]", screen);
        Assert.DoesNotContain("leftNotificationText", screen);
        Assert.Contains("moneyText: Money: 10g", screen);
        Assert.Contains("Multiplier: 2", screen);
        // After continue, the board moves again and the multiplier has risen to 2.
        Assert.NotEqual(Board(screen, "boardEnemyImage2").Value, Board(Play("wait 1"), "boardEnemyImage2").Value);
        Assert.Contains("boardEnemyImage1", Play("wait 5"));
    }

    [Fact]
    public void LosingABattleEndsTheGame()
    {
        // Bleeding ends the game at 110 s, so after 105 s the player loses the battle before it
        // can be won.
        string screen = Play("start", "wait 105", "hit Point 1", "wait 10");
        Assert.Contains("battleEnemyImage enemy1", screen);
        Assert.Contains("[quitButton]", screen);
        Assert.Contains("[restartButton]", screen);
        Assert.DoesNotContain("[continueButton]", screen);
    }

    [Fact]
    public void ExperienceTimesTheMultiplierLevelsUpAndDoublesTheThreshold()
    {
        StartAndWin(1);
        // The second win at multiplier 2 doubles both rewards.
        Assert.Contains("Gained 20g!\nGained 2 EXP!", Play("hit Point 2", "wait 8"));
        Play("continue");
        Win(3);
        // Wins at multipliers 3 and 4 follow, so money is 10+20+30+40 = 100 and EXP is 1+2+3+4 =
        // 10. That meets the threshold of 10, so the level goes to 2, EXP restarts at 0 and the
        // threshold doubles to 20.
        string screen = Play("wait 5", "hit Point 1", "wait 8");
        Assert.Contains("expText: EXP: 0/20", screen);
        Assert.Contains("levelText: 2", screen);
        Assert.Contains("moneyText: Money: 100g", screen);
    }

    [Fact]
    public void LaterEnemiesAreHarder()
    {
        // Enemies that respawn after 80 s of play carry tier 2 or 3 sprites.
        Play("start", "wait 80");
        Win(1);
        Win(2);
        Win(3);
        string screen = Play("wait 5");
        Assert.Matches(@"\(Point\) enemy\w+[23][ab]", screen);
    }

    [Fact]
    public void ShopsOfferThreeDifferentItemsUntilLeft()
    {
        string screen = Play("start", "hit Equipment Shop");
        // The item names are read from the slot images.
        string[] items = Regex.Matches(screen, @"shopItemImage\d (\w+)").Select(item => item.Groups[1].Value).ToArray();
        Assert.Equal(3, items.Distinct().Count());
        Assert.All(items, item => Assert.Matches("sword1|armor1|misc1|dagger1|axe1|armor2", item));
        Assert.Contains("[exitButton]", screen);
        // The board also stands still while a shop is open.
        Assert.Equal(Board(screen, "bomb").Value, Board(Play("wait 1"), "bomb").Value);
        screen = Play("exit");
        Assert.DoesNotContain("shopItem", screen);
        Assert.DoesNotContain("[exitButton]", screen);
        // After exit the shop is gone for 15 s and is back at 15.0 s.
        Assert.DoesNotContain("equipmentShop", Play("wait 14.8"));
        Assert.Contains("equipmentShop", Play("wait 0.2"));
        Assert.Equal(3, Regex.Matches(Play("press Escape"), @"shopItemImage\d (sword|armor|misc|dagger|axe)").Count);
        Play("exit", "wait 15");
        // The item shop's three slots all show potion1 images.
        Assert.Equal(3, Regex.Matches(Play("hit Item Shop"), @"shopItemImage\d potion1").Count);
    }

    [Fact]
    public void BuyingEquipsAndTakesTheMoney()
    {
        string screen = Play("start", "hit Equipment Shop", "look 1");
        Assert.Matches(@"shopItemNameText: .+\nshopItemEffectText: Type: ", screen);
        screen = Play("buy 1");
        // A failed buy replaces the name with the refusal, drops the effect text and keeps the
        // item in its slot.
        Assert.Contains("shopItemNameText: Not Enough Money!", screen);
        Assert.DoesNotContain("shopItemEffectText", screen);
        Assert.Contains("shopItemImage1", screen);
        Play("exit", "wait 5");
        Win(1);
        screen = Buy("Equipment Shop", "Rusty Short Sword");
        // The single 10g win pays exactly for the sword, which raises attack from 1 to 1.5 and
        // empties its slot.
        Assert.Contains("shopItemNameText: Bought Rusty Short Sword!", screen);
        Assert.Contains("weaponImage sword1", screen);
        Assert.Contains("moneyText: Money: 0g", screen);
        Assert.Contains("attackText: Attack: 1.5", screen);
        Assert.Equal(2, Regex.Matches(screen, @"shopItemImage\d ").Count);
    }

    [Fact]
    public void APotionWorksForItsTimeButNotWhilePaused()
    {
        // Two wins give 30g for the potion.
        StartAndWin(2);
        string screen = Buy("Item Shop", "Potion of Feriocity I");
        Assert.Contains("consumableImage1 potion1h", screen);
        // Use is refused while a shop is open. The notice lasts about two seconds and the potion
        // stays in its slot.
        Assert.Contains("boardNotificationText: your pride does not allow you to use a potion right now", Play("press 1"));
        screen = Play("wait 2.1");
        Assert.DoesNotContain("boardNotificationText", screen);
        Assert.Contains("consumableImage1 potion1h", screen);
        screen = Play("exit", "press 1", "wait 0.1");
        // The countdown starts at 30 s once the potion is used, and the potion adds 0.5 attack.
        Assert.Matches(@"consumableText1: Item 1\n(30\.0|29\.\d)s", screen);
        Assert.Contains("attackText: Attack: 1.5", screen);
        // By about 30.1 s after use, the effect has ended, the slot is empty and attack is back to
        // 1.
        screen = Play("wait 10", "press 1", "wait 20");
        Assert.Contains("consumableText1: Item 1\n", screen);
        Assert.DoesNotContain("consumableImage1", screen);
        Assert.Contains("attackText: Attack: 1\n", screen);
        Buy("Item Shop", "Potion of Feriocity I");
        // A newly bought potion stays in its slot unused through 15 s of play.
        Assert.Contains("consumableImage1 potion1h", Play("exit", "wait 15"));
    }

    [Fact]
    public void PotionsFillTheFreeSlotsInOrderAndAFourthIsNotBought()
    {
        // Four wins give 100g, enough for the potions.
        StartAndWin(3);
        Play("wait 5");
        Win(1);
        Buy("Item Shop", "Potion of Feriocity I");
        Buy("Item Shop", "Potion of Pacificity I");
        string screen = Buy("Item Shop", "Potion of Feriocity I");
        Assert.Contains("consumableImage1 potion1h", screen);
        Assert.Contains("consumableImage2 potion1d", screen);
        Assert.Contains("consumableImage3 potion1h", screen);
        string money = Regex.Match(screen, "Money: \\d+g").Value;
        // With all three slots full, a fourth buy neither takes money nor reports a purchase.
        screen = Buy("Item Shop", "Potion of Feriocity I");
        Assert.Contains(money, screen);
        Assert.DoesNotContain("Bought", screen);
    }

    [Fact]
    public void TreasurePaysForTwoSeconds()
    {
        // At multiplier 1 the treasure pays 1g.
        string screen = Play("start", "wait 3.1", "hit Treasure");
        Assert.Contains("leftNotificationText: Gained 1g!", screen);
        Assert.Contains("moneyText: Money: 1g", screen);
        Assert.Contains("leftNotificationText", Play("wait 1.9"));
        // The notice shows at 1.9 s and is gone at 2.0 s.
        Assert.DoesNotContain("leftNotificationText", Play("wait 0.1"));
    }

    [Fact]
    public void FlipperResetsTheMultiplier()
    {
        StartAndWin(1);
        // After one win the treasure pays double, and touching a flipper puts it back to single.
        Assert.Contains("Gained 2g!", Play("hit Treasure"));
        Assert.Contains("Gained 1g!", Play("hit Flipper", "hit Treasure"));
    }

    [Fact]
    public void BombHurtsAndComesBackWithTheTreasure()
    {
        // A bomb hit costs 5 health, shows an explosion and hides the treasure.
        string screen = Play("start", "wait 3.1", "hit Bomb");
        Assert.Contains("playerHealthText: 95/100", screen);
        Assert.Contains("leftNotificationText: Took 5 damage!", screen);
        Assert.Contains("bomb (Bomb) explosion1", screen);
        Assert.DoesNotContain("(Treasure)", screen);
        // The exploded bomb cannot be hit again.
        Assert.Contains("no Bomb to hit", Play("hit Bomb"));
        Assert.DoesNotContain("(Bomb)", Play("wait 0.4"));
        Assert.DoesNotContain("(Bomb)", Play("wait 2.8"));
        // The bomb and treasure are missing 3.2 s after the hit and are back by 3.6 s.
        screen = Play("wait 0.4");
        Assert.Contains("bomb (Bomb) bomb", screen);
        Assert.Contains("treasure (Treasure)", screen);
    }

    [Fact]
    public void HealthBleedsFasterWithTimeUntilTheGameEnds()
    {
        string screen = Play("start", "wait 10");
        // The bleed rate grows with play time, from 0.2 hp/s at 10 s to 1.0 hp/s at 60 s.
        Assert.Contains("healthChangeText: Health: -0.2hp/s", screen);
        Assert.Contains("playerHealthText: 99/100", screen);
        screen = Play("wait 50");
        Assert.Contains("healthChangeText: Health: -1.0hp/s", screen);
        Assert.Contains("playerHealthBar: 70/100", screen);
        // Health runs out between 109 s and 110 s of play.
        Assert.DoesNotContain("[quitButton]", Play("wait 49"));
        screen = Play("wait 1");
        Assert.Contains("[quitButton]", screen);
        Assert.Contains("[restartButton]", screen);
    }

    [Fact]
    public void HealingAddsBackUpToTheMaximum()
    {
        StartAndWin(2);
        Buy("Item Shop", "Potion of Pacificity I");
        string screen = Play("exit", "press 1", "wait 0.1");
        // Pacificity heals 0.7 hp/s and shows the bar against a maximum of 125.
        Assert.Contains("healthChangeText: Health: +0.7hp/s", screen);
        Assert.Contains("playerHealthBar: 88/125", screen);
        Assert.Contains("playerHealthBar: 100/125", Play("wait 29"));
        // Once the 30 s effect ends, the maximum drops back and health is held to 100/100.
        Assert.Contains("playerHealthText: 100/100", Play("wait 1.1"));
    }

    [Fact]
    public void TheAdventurePotionHealsByDistance()
    {
        StartAndWin(2);
        Buy("Item Shop", "Potion of Adventure I");
        string before = Play("exit", "press 1");
        string after = Play("wait 5");
        // Adventure healing grows with how far the ball travels, so five seconds of motion raise
        // health.
        Assert.True(Health(after) > Health(before));
    }

    [Fact]
    public void TheGreedPotionHealsByWhatABattleBrings()
    {
        StartAndWin(3);
        Buy("Equipment Shop", "Rusty Short Sword");
        Buy("Item Shop", "Potion of Greed I");
        string screen = Play("exit", "press 1", "wait 5", "hit Point 1", "wait 20");
        // At multiplier 4 with the sword, the battle brings 40g and 4 EXP, and Greed heals their
        // sum, 44.
        Assert.Contains("Gained 40g!\nGained 4 EXP!\nHealed for 44!", screen);
    }

    [Fact]
    public void FallingOutStopsTheGame()
    {
        string screen = Play("start", "wait 3.1", "hit Dead");
        Assert.Contains("[quitButton]", screen);
        Assert.Contains("[restartButton]", screen);
        // Falling out shows the end buttons and freezes the board.
        Assert.Equal(Board(screen, "bomb").Value, Board(Play("wait 1"), "bomb").Value);
    }

    [Fact]
    public void RestartLaysAFreshBoard()
    {
        // Restart works only from the end screen.
        Assert.Contains("no restartButton on screen", Play("start", "wait 5", "restart"));
        string screen = Play("hit Dead", "restart");
        Assert.Contains("[startButton]", screen);
        Assert.DoesNotContain("ball", screen);
        Assert.DoesNotContain("(Point)", screen);
        screen = Play("start", "wait 5");
        Assert.Contains("playerHealthText: 100/100", screen);
        Assert.Equal(3, Regex.Matches(screen, @"\(Point\)").Count);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // Quit is likewise refused during play. From the end screen it returns an empty screen and
        // sets quit.
        Assert.Contains("no quitButton on screen", Play("start", "quit"));
        Assert.False(game.quit);
        Assert.Equal("", Play("hit Dead", "quit"));
        Assert.True(game.quit);
    }

    [Fact]
    public void HealingTooltipShowsAndHides()
    {
        string screen = Play("start", "wait 6", "hover health");
        // At six seconds the tooltip reports no base healing, a 1x multiplier and a bleed of 0.10
        // per second.
        Assert.Contains("tooltip: Base Healing: 0/s\nHealing Multiplier: 1x\nBleed: -0.10/s", screen);
        Assert.DoesNotContain("tooltip", Play("unhover"));
    }
}
