/*
 * Tests small components, each in a scene named after its class, by advancing frames with Play and
 * reading positions, spline progress or texture offsets. The pitch test skips scenes: it calls
 * PlaySound.PlayOneShot directly and reads the AudioSource that the call leaves in Player.Objects.
 */
using System.IO;
using System.Linq;
using GameUtilities;
using Runner;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The components whose scene is named after their class, where a rule can break.</summary>
    public class ComponentTests
    {
        /// <summary>The pitch that a one-shot of the model gets, as acelerometerTest plays its jump sound.</summary>
        static float PitchOf(AudioCustom_smodel audio)
        {
            audio.audioClip = new AudioClip { name = "boing" };
            PlaySound.PlayOneShot(audio);
            // Last picks the newest AudioSource object, so a source from an earlier call in the
            // same test is not read.
            return Player.Objects.Last(g => g.name == "AudioSource").GetComponent<AudioSource>().pitch;
        }

        [Fact]
        public void OneShotPitchFollowsThePitchMode()
        {
            Player.Reset();
            // Player output is discarded, so the pitch test logs nothing.
            Player.Out = TextWriter.Null;
            Assert.Equal(1.25f, PitchOf(new AudioCustom_smodel { pitch = 1.25f }));
            float random = PitchOf(new AudioCustom_smodel { pitchMode = AudioCustom_smodel.PitchMode.RandomRange, minPitch = 0.8f, maxPitch = 0.9f });
            Assert.InRange(random, 0.8f, 0.9f);
            var semitone = AudioCustom_smodel.PitchMode.RandomSemitone;
            // In semitone mode the expected pitch is 2 raised to the power (semitone + offset) /
            // 12. So 12 gives 2, 0 with offset -12 gives 0.5, and 7 gives about 1.4983. An empty
            // list falls back to the plain pitch field, 1.25.
            Assert.Equal(2f, PitchOf(new AudioCustom_smodel { pitchMode = semitone, semitones = new[] { 12f } }), 4);
            Assert.Equal(0.5f, PitchOf(new AudioCustom_smodel { pitchMode = semitone, semitones = new[] { 0f }, semitoneOffset = -12 }), 4);
            Assert.Equal(1.4983f, PitchOf(new AudioCustom_smodel { pitchMode = semitone, semitones = new[] { 7f } }), 4);
            Assert.Equal(1.25f, PitchOf(new AudioCustom_smodel { pitchMode = semitone, semitones = new float[0], pitch = 1.25f }));
        }

        [Fact]
        public void WalkersStopWrapOrTurnBackAtTheEndOfTheSpline()
        {
            Play.Start("SplineWalker");
            SplineWalker Walker(string name) { return (SplineWalker)Host.FindComponent("SplineWalker#" + name); }
            void IsAt(SplineWalker walker, float progress)
            {
                // Progress is compared to two decimals. The position must also lie on the spline
                // at that progress.
                Assert.Equal(progress, walker.progress, 2);
                Assert.True((walker.spline.GetPoint(walker.progress) - walker.transform.position).magnitude < 1e-4f);
            }

            // Two seconds a walk, 1/60 of the spline a frame: 66 frames go 0.1 past the end.
            Play.Run("run 66");
            IsAt(Walker("WalkerOnce"), 1);
            // The once walker clamps at progress 1, and its end point is (8, 0, 0).
            Near(new Vector3(8, 0, 0), Walker("WalkerOnce").transform.position);
            // Loop wraps 1.1 around to 0.1, and ping-pong reflects it to 0.9.
            IsAt(Walker("WalkerLoop"), 0.1f);
            IsAt(Walker("WalkerPingPong"), 0.9f);
            // Sixty more frames cover one spline length, so ping-pong goes from 0.9 back to 0,
            // turns, and reaches 0.1.
            Play.Run("run 60");
            IsAt(Walker("WalkerPingPong"), 0.1f);
            Play.Run("run 6");
            // Six frames are 6 / 60 = 0.1 more, moving forward after the turn.
            IsAt(Walker("WalkerPingPong"), 0.2f);
        }

        static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual); }

        [Fact]
        public void CloudDriftsDownAndComesBackAtTheTop()
        {
            Play.Start("MovingClouds");
            Transform cloud = Host.Find("Cloud").transform;
            Play.Run("run 30");
            // After 30 frames the cloud has drifted down to between -8 and -6. The 45 frames after
            // that carry it back to between 5 and 9 at the top.
            Assert.InRange(cloud.position.y, -8, -6);
            Play.Run("run 45");
            Assert.InRange(cloud.position.y, 5, 9);
        }

        [Fact]
        public void PathTestMovesTenUnitsASecond()
        {
            Play.Start("PathTest");
            // The first frame lets the path start before the starting x is read.
            Play.Run("run 1");
            float before = Host.Find("Path").transform.position.x;
            Play.Run("run 30");
            Assert.Equal(before + 10, Host.Find("Path").transform.position.x, 2);
        }

        [Fact]
        public void PanningMaterialMovesItsTextureEveryFrame()
        {
            Play.Start("PanningMaterial");
            SpriteRenderer panning = Host.Find("Panning").GetComponent<SpriteRenderer>();
            Play.Run("run 1");
            float before = panning.material.mainTextureOffset.y;
            Play.Run("run 1");
            // The vertical offset grows by exactly one Player.FrameStep per frame, to four
            // decimals.
            Assert.Equal(before + Player.FrameStep, panning.material.mainTextureOffset.y, 4);
        }
    }
}
