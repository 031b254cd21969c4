/*
 * Drives the family album through a GameRun: a relative's album is opened, photos are taken, the
 * saved photos and thumbnails are checked on disk, an avatar crop is set and cleared, and a photo
 * is deleted. Saved files are measured by loading them into textures, and screen state is matched
 * against the draw log that Show returns. The theory at the end calls the thumbnail crop directly,
 * with no run.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The family album.
[Collection("Host")]
public class AlbumTests
{
	/// <summary>
	/// Writes a blank texture of the given size as a JPEG into the run's data directory and returns
	/// the path, which the test queues with the "photo" command before the click that picks a
	/// photo; for example, 240 by 320 gives 240x320.jpg.
	/// </summary>
	static string Photo(string dir, int width, int height)
	{
		string path = Path.Combine(dir, width + "x" + height + ".jpg");
		File.WriteAllBytes(path, new Texture2D(width, height).EncodeToJPG());
		return path;
	}

	static (int, int) Size(string path)
	{
		// LoadImage replaces the 0x0 size with the image's own, so the pair returned is the stored
		// width and height.
		var texture = new Texture2D(0, 0);
		texture.LoadImage(File.ReadAllBytes(path));
		return (texture.width, texture.height);
	}

	static dynamic Cover(GameRun run)
	{
		// The cover object belongs to the run's load context, so it is found through the run's own
		// GameObject.Find and used through dynamic.
		return ((dynamic)run.Call("UnityEngine.GameObject", "Find", "/FamilyAlbum(Clone)/wodejiazu/huadong/z_wo")).GetComponent("MeshRenderer").material;
	}

	[Fact]
	public void APhotoTakenInARelativesAlbumBecomesTheirAvatarOnTheTreeAndPhotosCanBeDeleted()
	{
		using var run = new GameRun();
		// This relative's album folder in the run's persistent data; photos are read back from it
		// by the names that AlbumsHelper lists.
		string album = Path.Combine(run.DataDir, "persistent", "e0a0862398ccf49afa6c809d3832915c");
		run.Do("wait 1", "click 1194 978", "click 195 1441", "wait 0.5", "click 1912 764", "wait 1", "click 632 736", "wait 1");
		// The music button toggles the album's switch: "0" after the first click and "1" after the
		// second.
		run.Do("click 1966 69");
		Assert.Equal("0", run.Call("com.SoltaTra.Model.ConfigHelper", "get_FamilyAlbumMusicSwitch"));
		run.Do("click 1966 69");
		Assert.Equal("1", run.Call("com.SoltaTra.Model.ConfigHelper", "get_FamilyAlbumMusicSwitch"));
		run.Do("click 1024 906", "wait 0.5");
		Assert.Contains("label 190,35,800,100 我的相册/My album", run.Show());
		// With no photo queued, the picker reports it was cancelled and nothing is added.
		Assert.Contains("(cancelled)", run.Do("click 191 324", "wait 0.5"));
		run.Do("photo " + Photo(run.DataDir, 240, 320), "click 191 324", "wait 0.5", "photo " + Photo(run.DataDir, 2100, 40), "click 524 324", "wait 1");
		string[] photos = ((IEnumerable)run.Get("AlbumsHelper.albums")).Cast<dynamic>().Single(a => a.name == "wo").photos.ToArray();
		Assert.Equal(2, photos.Length);
		Assert.Equal((240, 320), Size(Path.Combine(album, photos[0])));
		// 2100x40 is wider than 2048, so it is scaled to width 2048 and the height follows the
		// ratio: 40 × 2048 / 2100 ≈ 39.
		Assert.Equal((2048, 39), Size(Path.Combine(album, photos[1])));
		// Each photo gets a "_thumb" file beside it, 256 square for both sizes.
		Assert.All(photos, p => Assert.Equal((256, 256), Size(Path.Combine(album, p + "_thumb"))));
		string screen = run.Show();
		Assert.Contains($"texture 715.43,182.4,284,284 {photos[0]}_thumb", screen);
		Assert.Contains($"texture 1048.57,182.4,284,284 {photos[1]}_thumb", screen);

		run.Do("click 857 324", "wait 0.5");
		Assert.Contains($"texture 784,512,480,640 {photos[0]}", run.Show());
		// the avatar's crop box follows a drag down, then is cancelled
		run.Do("click 1948 64", "wait 0.2");
		Assert.Contains("label 784,592,480,480 ", run.Show());
		// The 480 square crop box starts 80 below the photo's top (512 + 80 = 592); a 60-pixel
		// drag down moves it to 652.
		run.Do("drag 1024 832 1024 892");
		Assert.Contains("label 784,652,480,480 ", run.Show());
		run.Do("click 1948 64", "wait 0.2");
		// A swipe left moves to the second photo, drawn 2048 wide from x 0.
		run.Do("drag 1500 800 300 800", "wait 1");
		Assert.Contains($"texture 0,812.5,2048,39 {photos[1]}", run.Show());
		// Confirming the crop sets the album's front cover: it gets its own 256 thumb, shows as
		// the 86 square avatar, and goes on the cover mesh with alpha 1.
		run.Do("click 1948 64", "wait 0.2", "click 1728 64", "wait 0.5");
		string cover = ((IEnumerable)run.Get("AlbumsHelper.albums")).Cast<dynamic>().Single(a => a.name == "wo").frontCover;
		Assert.Equal((256, 256), Size(Path.Combine(album, cover + "_thumb")));
		Assert.Contains($"texture 1932,21,86,86 {cover}_thumb", run.Show());
		Assert.Equal(cover + "_thumb", Cover(run).mainTexture.name);
		Assert.Equal(1f, Cover(run).color.a);
		// The other button clears the avatar: the cover mesh turns transparent and the 86 square
		// is no longer drawn.
		run.Do("click 1948 64", "wait 0.2", "click 148 64", "wait 0.2");
		Assert.Equal(0f, Cover(run).color.a);
		Assert.DoesNotContain("86,86", run.Show());

		// After this click chain the first photo is deleted; the second moves into the first slot,
		// and both files of the deleted photo are gone.
		run.Do("click 109 84", "click 1928 64", "click 857 324", "click 1718 64", "click 1618 192", "wait 0.5");
		screen = run.Show();
		Assert.Contains($"texture 715.43,182.4,284,284 {photos[1]}_thumb", screen);
		Assert.DoesNotContain(photos[0], screen);
		Assert.False(File.Exists(Path.Combine(album, photos[0])) || File.Exists(Path.Combine(album, photos[0] + "_thumb")));
		run.Do("click 109 84", "wait 0.1");
		Assert.DoesNotContain("我的相册", run.Show());
	}

	[Theory]
	[InlineData(320, 240, 256, 256)]
	[InlineData(200, 300, 256, 256)]
	[InlineData(100, 80, 100, 80)]
	public void APhotosThumbIsCroppedTo256SquareUnlessThePhotoIsSmaller(int width, int height, int thumbWidth, int thumbHeight)
	{
		// In these cases a photo of 256 or more on either side becomes 256x256, even 200x300,
		// while 100x80, smaller on both sides, keeps its size.
		var thumb = TextureScale.CropTextureBilinear(new Texture2D(width, height), 256, 256);
		Assert.Equal((thumbWidth, thumbHeight), (thumb.width, thumb.height));
	}
}
