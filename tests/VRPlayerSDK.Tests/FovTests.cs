using System.Linq;
using System.Reflection;
using UnityEngine;
using VRPlayerExample;
using Xunit;

namespace VRPlayerSDK.Tests
{
    public class FovTests : PlayerTest
    {
        private Vector3 look;

        private void Start8K(int bytes)
        {
            StartPlayer();
            player.SetPlayerOrientationCallback(() => look);
            Open(PlayerType.PlayerType8K, MediaFile(bytes));
        }

        private static byte Tile(int row, int column)
        {
            return (byte)(0x80 | (row * 16 + column));
        }

        private byte[] FovArray()
        {
            Player8KFov fovPlayer = (Player8KFov)typeof(Decoder).GetField("fovPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player.decoder);
            return fovPlayer.GetFovArray();
        }

        private byte FirstTile()
        {
            return FovArray()[8];
        }

        [Fact]
        public void EightKPlaybackShowsBothTexturesAndBuildsTheTileMesh()
        {
            string console = Capture(() =>
            {
                Start8K(300000);
                RunUntil(() => Saw("buffering 100"));

                Texture sphere = MaterialOf("screens/8K_FOV/SphereModel").mainTexture;
                Texture fov = MaterialOf("screens/8K_FOV/FovModel").mainTexture;
                Assert.Same(player.decoder.GetSphereTexture(), sphere);
                Assert.Same(player.decoder.GetFOVTexture(), fov);
                Assert.Equal(3840, fov.width);
                Assert.Equal(1920, fov.height);
                Assert.NotEqual(sphere.GetNativeTexturePtr(), fov.GetNativeTexturePtr());

                RunUntil(() => Scene.FovVertexCount(root) == 108);
                RunFor(100);
                Assert.Equal(108, Scene.FovVertexCount(root));
            });

            Assert.DoesNotContain("Exception", console);
        }

        [Fact]
        public void LookingElsewhereChangesTheTilesAndTheMesh()
        {
            Start8K(500000);
            Mesh mesh = Find(Scene.FovModelPath).GetComponent<MeshFilter>().mesh;

            RunUntil(() => FirstTile() == Tile(3, 6));
            RunUntil(() => Scene.FovVertexCount(root) == 108);
            Vector3[] ahead = mesh.vertices.Take(108).ToArray();

            look = new Vector3(0f, 90f, 0f);
            RunUntil(() => FirstTile() == Tile(3, 10));
            RunFor(50);
            Assert.NotEqual(ahead, mesh.vertices.Take(108).ToArray());

            look = new Vector3(350f, 200f, 0f);
            RunUntil(() => FirstTile() == Tile(2, 14));
            Assert.Equal(Tile(4, 3), FovArray()[25]);
        }

        [Fact]
        public void PauseSeekAndReleaseWorkOnThe8KPlayer()
        {
            string console = Capture(() =>
            {
                Start8K(500000);
                RunUntil(() => Scene.FovVertexCount(root) == 108);

                player.Pause();
                long paused = player.GetCurrentPosition();
                RunUntil(() => Scene.FovVertexCount(root) == 0);
                Assert.InRange(player.GetCurrentPosition(), paused, paused + 20);
                Assert.All(FovArray(), tile => Assert.Equal(0, tile));

                player.SeekTo(4000);
                Assert.InRange(player.GetCurrentPosition(), 4000, 4020);

                player.Release();
                Assert.False(player.IsPlaying());
                RunFor(300);
            });

            Assert.DoesNotContain("Exception", console);
            Assert.Contains("playerState REALSE", console);
        }
    }
}
