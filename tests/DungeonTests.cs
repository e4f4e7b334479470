/*
 * Plays the dungeon stages through scripted steps and checks what the scene holds afterwards:
 * positions, hearts, animator states, audio clips, PlayerPrefs and the active scene. Play.Start
 * begins a run from a list of steps and Play.Do continues it. Both return a log that the tests
 * search for messages. The helpers at the top look objects up by name in the running scene. Most
 * tests begin through Stage1, so they start on Game with the name board already confirmed and time
 * running. Waits are in seconds, so each assertion is tied to how far the run has advanced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DungeonTests
{
    // Boots, waits out the menu's opening fade-out, opens Game and confirms the name Ann.
    private static string Stage1(params string[] more) =>
        Play.Start(new[] { "wait 1.2", "scene Game", "type NameInput Ann", "click Continue" }.Concat(more).ToArray());

    /// <summary>
    /// GameObject.Find returns only active objects, so a hidden or destroyed name makes this throw
    /// a NullReferenceException.
    /// </summary>
    private static Transform At(string name) => GameObject.Find(name).transform;

    /// <summary>
    /// Sets the world position directly, with z 0, bypassing movement; tests use it to drop an
    /// enemy onto the player or move the player into a trigger.
    /// </summary>
    private static void Place(string name, float x, float y) => At(name).position = new Vector3(x, y);

    /// <summary>
    /// Takes the first word of each heart's sprite name, left to right, so one lost heart reads
    /// "full full empty".
    /// </summary>
    private static string Hearts() =>
        string.Join(" ", new[] { "Heart1", "Heart2", "Heart3" }.Select(h => Play.Get<Image>(h).sprite.name.Split(' ')[0]));

    private static int Health => HealthManager.Instance.GetCurrentHealth();

    private static AudioSource Music => Play.Get<AudioSource>("StageMusicManager");

    /// <summary>
    /// Names of the clips a source is sounding; an empty array means silence.
    /// </summary>
    private static string[] Sounding(AudioSource source) => source.playing.Select(c => c.name).ToArray();

    [Fact]
    public void StageMusicFadesInForEachStageAndOutOnTheMenu()
    {
        // Stops before the name is confirmed: the stage 1 clip is already set but silent, and the
        // fade only runs after Continue.
        Play.Start("wait 1.2", "scene Game");
        // Kept across the scene loads below: the same source switches clips and fades, so it
        // outlives each load.
        AudioSource music = Music;
        Assert.Equal(new[] { "stage 1 music" }, Sounding(music));
        Assert.Equal(0f, music.volume);
        Play.Do("type NameInput Ann", "click Continue", "wait 0.5");
        // Half a second after Continue the volume is near 0.5, which fits a fade-in of about one
        // second; the range allows for frame timing.
        Assert.InRange(music.volume, 0.4f, 0.6f);
        Play.Do("scene Stage2", "wait 0.25");
        Assert.Equal(new[] { "stage 2 music" }, Sounding(music));
        // Loading Stage2 restarts the fade from zero with the new clip, so a quarter second in it
        // is about 0.25.
        Assert.InRange(music.volume, 0.15f, 0.35f);
        Play.Do("wait 1");
        Assert.Equal(1f, music.volume);
        Play.Do("click Return", "wait 0.5");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // The menu catches the fade-out half done; once it ends, the source stops and its volume
        // is set back to 1 for the next fade-in.
        Assert.InRange(music.volume, 0.3f, 0.7f);
        Play.Do("wait 0.6");
        Assert.False(music.isPlaying);
        Assert.Equal(1f, music.volume);
    }

    [Fact]
    public void NameBoardPausesUntilANameIsConfirmed()
    {
        // Holds d and clicks Continue with no name; time stays stopped, so the player is still at
        // its start x of -5.5, and the log records the refused press.
        string log = Play.Start("scene Game", "key d down", "wait 0.5", "click Continue");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(-5.5f, At("Player").position.x);
        Assert.Contains("Continue cannot be pressed", log);
        Play.Do("type NameInput Ann");
        // Typing a name enables the button but doesn't close the board.
        Assert.True(Play.Get<Button>("Continue").interactable);
        Play.Do("key d up", "click Continue");
        // Confirming removes the board, restores time, and both shows and stores the name.
        Assert.Null(GameObject.Find("NoticeBoard"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Ann", Play.Get<TextMeshProUGUI>("PlayerName").text);
        Assert.Equal("Ann", PlayerPrefs.GetString("PlayerName"));
    }

    [Fact]
    public void PlayerWalksWithTheKeysFeedsTheAnimatorAndFacesTheMouse()
    {
        // Right and up held for one second move the player about 0.7 on each axis, from (-5.5,
        // 0.5) to about (-4.8, 1.2). Diagonal input is normalised, so moveX and moveY are near
        // 0.707.
        Stage1("key d down", "key up down", "wait 1");
        Transform player = At("Player");
        Animator animator = Play.Get<Animator>("Player");
        Assert.InRange(player.position.x, -4.85f, -4.75f);
        Assert.InRange(player.position.y, 1.15f, 1.25f);
        Assert.InRange(animator.GetFloat("moveX"), 0.7f, 0.71f);
        Assert.InRange(animator.GetFloat("moveY"), 0.7f, 0.71f);
        // Left alone for half a second takes x from about -4.8 to -5.3 at one unit per second. The
        // mouse at the screen's left edge agrees with that facing, so the sprite flips.
        Play.Do("key d up", "key up up", "key left down", "mouse 0 540", "wait 0.5");
        Assert.InRange(player.position.x, -5.35f, -5.25f);
        Assert.Equal(-1f, animator.GetFloat("moveX"));
        Assert.True(Play.Get<SpriteRenderer>("Player").flipX);
        Assert.True(PlayerController.Instance.FacingLeft);
        // With no key held, moveX falls to 0 and facing follows the mouse alone, so the right edge
        // clears flipX.
        Play.Do("key left up", "mouse 1900 540", "wait 0.05");
        Assert.Equal(0f, animator.GetFloat("moveX"));
        Assert.False(Play.Get<SpriteRenderer>("Player").flipX);
    }

    [Fact]
    public void EnemyContactCostsAHeartThenThreeSecondsOfBlinkingInvulnerability()
    {
        Stage1();
        // Drops the first enemy on the player's start cell so they overlap at once.
        Place("Enemy1", -5.5f, 0.5f);
        Play.Do("wait 0.1");
        Assert.Equal(2, Health);
        Assert.Equal("full full empty", Hearts());
        SpriteRenderer sprite = Play.Get<SpriteRenderer>("Player");
        var seen = new HashSet<bool>();
        // Six samples 0.1 s apart during the invulnerability must catch the sprite both shown and
        // hidden, which is the blinking.
        for (int i = 0; i < 6; i++)
        {
            Play.Do("wait 0.1");
            seen.Add(sprite.enabled);
        }
        Assert.Equal(2, seen.Count);
        // The enemy still overlaps, yet about 2.7 s after the hit no second heart is lost; by
        // about 3.2 s one is, so the invulnerability lasts around three seconds.
        Play.Do("wait 2");
        Assert.Equal(2, Health);
        Play.Do("wait 0.5");
        Assert.Equal(1, Health);
        Assert.Equal("full empty empty", Hearts());
    }

    [Fact]
    public void DeathShowsGameOverAndRestartReloadsTheStageWithTheSavedName()
    {
        Stage1();
        // A saved score that leaving the dead stage must delete.
        PlayerPrefs.SetInt("Score", 5);
        Place("Enemy1", -5.5f, 0.5f);
        // With the enemy left on the player, hits land at about 0, 3 and 6 seconds, so 6.2 s
        // empties all three hearts. Holding d afterwards checks that a dead player can't move.
        Play.Do("wait 6.2", "key d down", "wait 0.5");
        Assert.Equal(0, Health);
        Assert.Equal("empty empty empty", Hearts());
        Assert.Equal("Death", Play.Get<Animator>("Player").currentState);
        Assert.False(Play.Get<BoxCollider2D>("Player").enabled);
        Assert.Equal(-5.5f, At("Player").position.x);
        // Half a second after death the game-over panel is part way through fading in while music
        // and time still run; once it is fully shown, time stops and the music ends.
        Assert.InRange(Play.Get<CanvasGroup>("GameOver").alpha, 0.3f, 0.9f);
        Assert.True(Music.isPlaying);
        Assert.Equal(1f, Time.timeScale);
        Play.Do("key d up", "wait 0.6");
        Assert.Equal(1f, Play.Get<CanvasGroup>("GameOver").alpha);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Music.isPlaying);

        // Restart reloads Game without the name board, with three hearts and stage 1 music; Score
        // and IsRestart are both gone from PlayerPrefs.
        Play.Do("click Restart", "wait 0.1");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("NoticeBoard"));
        Assert.Null(GameObject.Find("GameOver"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Ann", Play.Get<TextMeshProUGUI>("PlayerName").text);
        Assert.Equal("full full full", Hearts());
        Assert.Equal(new[] { "stage 1 music" }, Sounding(Music));
        Assert.Equal("Ann", PlayerPrefs.GetString("PlayerName"));
        Assert.False(PlayerPrefs.HasKey("Score"));
        Assert.False(PlayerPrefs.HasKey("IsRestart"));
    }

    [Fact]
    public void EnemiesChaseAroundTheWallAndTheBarrierKillsTheOneBelow()
    {
        Stage1();
        Transform first = At("Enemy1"), second = At("Enemy2");
        GameObject below = second.gameObject;
        var overWall = new List<float>();
        float lowest = 0f;
        // Watches for up to four seconds, stopping as soon as the player takes a hit.
        for (int i = 0; i < 40 && Health == 3; i++)
        {
            Play.Do("wait 0.1");
            // Records the first enemy's height while it is within the wall's x span, -0.4 to 1.4;
            // all these heights above 3 mean it went over the wall, not through it.
            if (first.position.x > -0.4f && first.position.x < 1.4f) overWall.Add(first.position.y);
            if (below != null)
            {
                // Tracks how low the second enemy goes while it exists, and that it stays right of
                // x = 1.
                lowest = Math.Min(lowest, second.position.y);
                Assert.True(second.position.x > 1f);
            }
        }
        Assert.Equal(2, Health);
        Assert.NotEmpty(overWall);
        Assert.All(overWall, y => Assert.True(y > 3f));
        Assert.InRange(Vector2.Distance(first.position, At("Player").position), 0f, 0.8f);
        Assert.True(lowest < -3f);
        // Compared with == because Unity's overloaded equality reports a destroyed object as null
        // while the C# reference remains.
        Assert.True(below == null);
    }

    [Fact]
    public void WeaponHitsKnockTheEnemyBackAndTheSecondKillsIt()
    {
        // Moved after the enemies' first requests: only their later ones lead along the top row
        // into the weapon, held on the player's right.
        Play.Start("scene Game");
        Place("Player", -7.5f, 3.5f);
        Play.Do("type NameInput Ann", "click Continue");
        Transform enemy = At("Enemy1");
        GameObject body = enemy.gameObject;
        // knock is the largest rightward jump between samples taken 0.1 s apart; a jump above 1.3
        // units is counted as a knock-back.
        float last = enemy.position.x, knock = 0f;
        for (int i = 0; i < 40 && body != null; i++)
        {
            Play.Do("wait 0.1");
            // Stops once the enemy is destroyed, as its transform can no longer be read.
            if (body == null) break;
            knock = Math.Max(knock, enemy.position.x - last);
            last = enemy.position.x;
        }
        Assert.True(knock > 1.3f);
        Assert.True(body == null);
        Assert.Equal(3, Health);
    }

    [Fact]
    public void SlashEffectRemovesItselfOnceItsParticlesAreGone()
    {
        // The slash exists 0.2 s into the stage and is gone 0.15 s later.
        Stage1("wait 0.2");
        GameObject slash = GameObject.Find("Slash");
        Assert.NotNull(slash);
        Play.Do("wait 0.15");
        Assert.True(slash == null);
    }

    [Fact]
    public void StarsFillTheUIAndTheLastRevealsThePortal()
    {
        Stage1();
        AudioSource sound = Play.Get<AudioSource>("Player");
        string[] stars = { "Star1", "Star2", "Star3" };
        for (int i = 0; i < 3; i++)
        {
            GameObject star = GameObject.Find(stars[i]);
            // Each star is collected within one short wait: it is destroyed, its clip plays on the
            // player's source, and its fill reaches 1 while the next fill is still 0, so the fills
            // go in order.
            At("Player").position = star.transform.position;
            Play.Do("wait 0.05");
            Assert.True(star == null);
            Assert.Contains("star", Sounding(sound));
            Assert.Equal(1f, Play.Get<Image>($"StarFill{i + 1}").fillAmount);
            if (i < 2) Assert.Equal(0f, Play.Get<Image>($"StarFill{i + 2}").fillAmount);
        }
        // After the third star the enemy is frozen (script disabled, physics off, animation
        // stopped), the portal camera takes priority 15 and the portal is not active yet.
        Unit unit = Play.Get<Unit>("Enemy1");
        Assert.False(unit.enabled);
        Assert.False(Play.Get<Rigidbody2D>("Enemy1").simulated);
        Assert.Equal(0f, Play.Get<Animator>("Enemy1").speed);
        CinemachineVirtualCamera portalCamera = Play.Get<CinemachineVirtualCamera>("CM Portal");
        Assert.Equal(15, portalCamera.Priority);
        Assert.Null(GameObject.Find("Portal"));
        Play.Do("wait 1.5");
        Assert.Equal("Open", Play.Get<Animator>("Portal").currentState);
        // Camera priority returns to 0 before the enemy resumes; it wakes 1.5 s after that.
        Play.Do("wait 6");
        Assert.Equal(0, portalCamera.Priority);
        Assert.False(unit.enabled);
        Play.Do("wait 1.5");
        Assert.True(unit.enabled);
        Assert.True(Play.Get<Rigidbody2D>("Enemy1").simulated);
        Assert.Equal(1f, Play.Get<Animator>("Enemy1").speed);
        // Closing in on the player by more than a unit in half a second shows the chase has
        // resumed.
        float frozen = Vector2.Distance(At("Enemy1").position, At("Player").position);
        Play.Do("wait 0.5");
        Assert.True(Vector2.Distance(At("Enemy1").position, At("Player").position) < frozen - 1f);
    }

    [Fact]
    public void EnteringTheOpenedPortalLoadsStage2()
    {
        Stage1();
        // This hit starts an invulnerability that the stage load below must end.
        Place("Enemy1", -5.5f, 0.5f);
        Play.Do("wait 0.05");
        foreach (string star in new[] { "Star1", "Star2", "Star3" })
        {
            At("Player").position = At(star).position;
            Play.Do("wait 0.05");
        }
        Play.Do("wait 1.5");
        // Stepping onto the open portal puts the transition in End; the scene changes between 0.95
        // and 1.05 s later, and Stage2 opens in Start with its own music.
        Place("Player", -5.5f, -2.5f);
        Play.Do("wait 0.05");
        Animator transition = Play.Get<Animator>("Transition");
        Assert.Equal("End", transition.currentState);
        Play.Do("wait 0.9");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Play.Do("wait 0.1");
        Assert.Equal("Stage2", SceneManager.GetActiveScene().name);
        Assert.Equal("Start", transition.currentState);
        Assert.Equal(new[] { "stage 2 music" }, Sounding(Music));

        // The hit's invulnerability was cut short by the load; enemies hurt the player again.
        Play.Do("click Return", "wait 1.2", "click Start", "wait 0.3", "click Continue");
        Place("Enemy1", -5.5f, 0.5f);
        Play.Do("wait 0.05");
        // The new game starts again from three hearts, so this hit leaves 2.
        Assert.Equal(2, Health);
    }

    [Fact]
    public void SkeletonsRiseRunAndDieAtTheirWalls()
    {
        Stage1();
        // Visiting these two spots in turn sets off both skeletons, each rising with the jump
        // scare clip.
        Place("Player", -8.5f, -2f);
        Play.Do("wait 0.05");
        Place("Player", -1.5f, 2f);
        Play.Do("wait 0.05");
        var skeletons = new[] { At("SkeletonRight"), At("SkeletonLeft") };
        foreach (Transform s in skeletons)
        {
            Assert.Equal("Rise", s.GetComponent<Animator>().currentState);
            Assert.Equal(new[] { "jump scare" }, Sounding(s.GetComponent<AudioSource>()));
        }
        // Rise lasts 0.5 s. After another 0.8 s both are dead, silent and stopped near their walls
        // at about -5.5 and -3.5, and a second later both are destroyed.
        Play.Do("wait 0.5");
        Assert.Equal(new[] { "Run", "Run" }, skeletons.Select(s => s.GetComponent<Animator>().currentState));
        Play.Do("wait 0.8");
        Assert.Equal(new[] { "Dead", "Dead" }, skeletons.Select(s => s.GetComponent<Animator>().currentState));
        Assert.All(skeletons, s => Assert.Empty(Sounding(s.GetComponent<AudioSource>())));
        Assert.InRange(skeletons[0].position.x, -5.65f, -5.4f);
        Assert.InRange(skeletons[1].position.x, -3.6f, -3.35f);
        Play.Do("wait 1");
        Assert.All(skeletons, s => Assert.True(s == null));
    }

    [Fact]
    public void Stage2MoverWalksWithTheAxesAndReturnsToTheMenu()
    {
        // Stage2 has no name board, so d and s move the player at once; after half a second it is
        // near (2.5, -2.5).
        Play.Start("scene Stage2", "key d down", "key s down", "wait 0.5");
        Vector3 at = At("Player").position;
        Assert.InRange(at.x, 2.3f, 2.7f);
        Assert.InRange(at.y, -2.7f, -2.3f);
        Play.Do("key d up", "key s up", "click Return", "wait 0.05");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BoardRefusesBlankNamesAndARestartFlagAloneDoesNotSkipIt()
    {
        // Starts without a stage, so the restart flag is set before Game opens.
        Play.Start();
        PlayerPrefs.SetInt("IsRestart", 1);
        // A type step with no text empties the field after Ann was typed.
        Play.Do("scene Game", "type NameInput Ann", "type NameInput");
        Button next = Play.Get<Button>("Continue");
        // The flag alone leaves the board up, and opening Game deletes the flag.
        Assert.NotNull(GameObject.Find("NoticeBoard"));
        Assert.False(PlayerPrefs.HasKey("IsRestart"));
        Assert.False(next.interactable);
        // A name made only of spaces counts as blank, like the empty one. The press is refused,
        // time stays stopped and nothing is stored.
        Play.Do("type NameInput    ");
        Assert.False(next.interactable);
        Assert.Contains("Continue cannot be pressed", Play.Do("click Continue"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(PlayerPrefs.HasKey("PlayerName"));
        Play.Do("type NameInput  Ann", "click Continue");
        // Names aren't trimmed: the leading space is stored.
        Assert.Equal(" Ann", PlayerPrefs.GetString("PlayerName"));
    }

    [Fact]
    public void HealthStopsAtZeroAndMainMenuKeepsOnlyTheNameForTheBoard()
    {
        Stage1();
        PlayerPrefs.SetInt("Score", 5);
        // Damage larger than the remaining health stops at 0 rather than going negative.
        HealthManager.Instance.TakeDamage(5);
        Assert.Equal(0, Health);
        Play.Do("wait 1.1");
        Assert.Equal("empty empty empty", Hearts());
        Assert.Equal("Death", Play.Get<Animator>("Player").currentState);
        Assert.Equal(0f, Time.timeScale);
        // MainMenu restores time and drops Score. Starting again shows the board with the saved
        // name already in the field, so Continue is usable at once.
        Play.Do("click MainMenu", "wait 0.05");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PlayerPrefs.HasKey("Score"));
        Play.Do("wait 1.2", "click Start", "wait 0.3");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("NoticeBoard"));
        Assert.Equal("Ann", Play.Get<TMP_InputField>("NameInput").text);
        Assert.True(Play.Get<Button>("Continue").interactable);
    }

    [Fact]
    public void OtherScenesLeaveTheMusicAndANewStageCutsIt()
    {
        // GameModes keeps the stage 1 music at full volume, while a new stage swaps the clip and
        // fades it in from near zero.
        Stage1("wait 1.1", "scene GameModes", "wait 1.5");
        AudioSource music = Music;
        Assert.Equal(new[] { "stage 1 music" }, Sounding(music));
        Assert.Equal(1f, music.volume);
        Play.Do("scene Stage2", "wait 0.1");
        Assert.Equal(new[] { "stage 2 music" }, Sounding(music));
        Assert.InRange(music.volume, 0f, 0.2f);
    }

    [Fact]
    public void PathRequestsRunOneAtATimeAndUnreachableTargetsGetNoPath()
    {
        // Three requests from the same start are queued in one frame.
        Play.Start("scene Game", "wait 0.1");
        var results = new List<(string name, int frame, bool ok, Vector2[] path)>();
        foreach (var (name, x, y) in new[] { ("around", 4.5f, 2.5f), ("off grid", 15f, 0.5f), ("in the wall", 0.5f, 0f) })
            PathRequestManager.RequestPath(new Vector2(-5.5f, 0.5f), new Vector2(x, y), (path, ok) => results.Add((name, Time.frameCount, ok, path)));
        Play.Do("wait 0.1");
        // Callbacks come back in request order, one frame apart, so one request is handled per
        // frame.
        Assert.Equal(new[] { "around", "off grid", "in the wall" }, results.Select(r => r.name));
        Assert.Equal(new[] { 1, 1 }, results.Skip(1).Select((r, i) => r.frame - results[i].frame));
        // Only the target around the wall gets a path. The one outside the grid and the one inside
        // the wall both fail with an empty path.
        Assert.Equal(new[] { true, false, false }, results.Select(r => r.ok));
        Assert.All(results.Skip(1), r => Assert.Empty(r.path));
        Vector2[] around = results[0].path;
        // The path holds 14 points, leaves out the start, ends at the target and passes (0.5, 3.5)
        // above the wall.
        Assert.Equal(14, around.Length);
        Assert.DoesNotContain(new Vector2(-5.5f, 0.5f), around);
        Assert.Equal(new Vector2(4.5f, 2.5f), around[13]);
        Assert.Contains(new Vector2(0.5f, 3.5f), around);
    }

    [Fact]
    public void SkeletonRisesOnlyWithinRange()
    {
        Stage1();
        // At y = -1.45 the skeleton stays dead and silent; at -1.5 it rises, so its trigger range
        // ends between the two.
        Place("Player", -8.5f, -1.45f);
        Play.Do("wait 0.3");
        Animator animator = Play.Get<Animator>("SkeletonRight");
        Assert.Equal("Dead", animator.currentState);
        Assert.Empty(Sounding(Play.Get<AudioSource>("SkeletonRight")));
        Place("Player", -8.5f, -1.5f);
        Play.Do("wait 0.05");
        Assert.Equal("Rise", animator.currentState);
    }

    [Fact]
    public void AStarBeyondTheUICountOnlyWarns()
    {
        Stage1();
        // A copy of a star makes a fourth, while the UI has three fills.
        GameObject extra = UnityEngine.Object.Instantiate(GameObject.Find("Star1"), new Vector3(-8.5f, 4.5f), Quaternion.identity);
        string log = "";
        foreach (Transform star in new[] { At("Star1"), At("Star2"), At("Star3"), extra.transform })
        {
            At("Player").position = star.position;
            log += Play.Do("wait 0.05");
        }
        // The extra star is still collected and destroyed. It leaves only a warning, no error, and
        // the three fills stay full.
        Assert.True(extra == null);
        Assert.Contains("Attempting to collect more stars than available UI elements", log);
        Assert.DoesNotContain("Error", log);
        Assert.All(new[] { 1, 2, 3 }, i => Assert.Equal(1f, Play.Get<Image>($"StarFill{i}").fillAmount));
    }
}
