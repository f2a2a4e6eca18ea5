using System.IO;
using UnityEngine;
using Xunit;

// The texts and the download of the map's slices, where the jobs rest on them.
public class ModelTests : Game {
	[Fact]
	public void TextsFillTheirNumberedPlacesAndAnUnknownKeyComesBack() {
		Assert.Equal("Scored 10 points with 5 seconds left", TextUtil.Instance.GetText("task_blitz", new string[] { "10", "5" }));
		Assert.Equal("no_such_text", TextUtil.Instance.GetText("no_such_text"));
	}

	[Fact]
	public void AFailedSliceDownloadIsReportedAndLeavesNoFile() {
		server.Stop();
		AppModel.Instance.GetLevelBackgroundIfNeeded(40);
		Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "MapBackgrounds_2015_04")));
		Assert.Contains(Debug.lines, l => l.StartsWith("[stats] error map Cannot download background [map04.jpg]"));
	}
}
