namespace QuabeTec.ContourMap.Tests;

/// <summary>The rules the page rests on: levels, contours, sampling, features and tints.</summary>
public sealed class TerrainTests
{
    private static readonly TerrainField Mountain = new(TerrainKind.Mountain, 192);

    [Fact]
    public void ContourLevels_RunOverEachKindsRangeAtItsInterval()
    {
        foreach (TerrainKind kind in Enum.GetValues<TerrainKind>())
        {
            TerrainField field = new(kind, 192);
            float interval = kind switch { TerrainKind.Hill => 10f, TerrainKind.Plain => 5f, _ => 100f };
            List<float> levels = field.ContourLevels();

            Assert.InRange(levels[0], field.MinHeight, field.MinHeight + interval - 0.01f);
            Assert.InRange(levels[^1], field.MaxHeight - interval + 0.01f, field.MaxHeight);
            foreach (float level in levels)
                Assert.Equal(0, level % interval, 0.01);
            Assert.All(levels.Zip(levels.Skip(1)), pair => Assert.Equal(interval, pair.Second - pair.First, 0.01));
        }
    }

    [Fact]
    public void ExtractContour_PutsEveryChainPointAtItsLevel()
    {
        List<List<(double U, double V)>> chains = Mountain.ExtractContour(700f);

        Assert.NotEmpty(chains);
        // Points lie on cell edges, where the bilinear surface is linear between two nodes.
        Assert.All(chains.SelectMany(c => c), p => Assert.Equal(700f, Mountain.SampleSmooth(p.U, p.V), 0.05f));
        Assert.All(chains, c => Assert.True(c.Count >= 4));
    }

    [Fact]
    public void ExtractContour_GivesALineMetAtItsTopAsOneChain()
    {
        // A gentle arch, highest in the middle, so the row scan meets the line first at its top.
        TerrainField field = new(TerrainKind.Plain, 192);
        for (int y = 0; y < 192; y++)
            for (int x = 0; x < 192; x++)
                field.Heights[y, x] = y - (float)((x - 95.5) * (x - 95.5) / 1000);

        var chain = Assert.Single(field.ExtractContour(20.3f));
        Assert.Equal([0.0, 1.0], new[] { chain[0].U, chain[^1].U }.Order());
    }

    [Fact]
    public void Sampling_ClampsOutsideTheMapAndInterpolatesBetweenNodes()
    {
        float[,] h = Mountain.Heights;
        double cell = 1.0 / 191;

        Assert.Equal(h[191, 0], Mountain.HeightAt(-0.5, 1.5));
        Assert.Equal(h[0, 191], Mountain.SampleSmooth(1.5, -0.5));
        Assert.Equal(h[10, 21], Mountain.HeightAt(20.6 * cell, 10.4 * cell));
        Assert.Equal(h[10, 20], Mountain.SampleSmooth(20 * cell, 10 * cell), 0.01f);
        Assert.Equal((h[10, 20] + h[10, 21]) / 2, Mountain.SampleSmooth(20.5 * cell, 10 * cell), 0.01f);
        Assert.Equal((h[10, 20] + h[11, 20]) / 2, Mountain.SampleSmooth(20 * cell, 10.5 * cell), 0.01f);
    }

    [Fact]
    public void PeaksComeHighestFirstAndTheRiverRunsDownhillFromTheFirst()
    {
        Assert.True(Mountain.Peaks.Count >= 2);
        Assert.Equal(Mountain.Peaks.OrderByDescending(p => p.H), Mountain.Peaks);

        Assert.Equal((Mountain.Peaks[0].U, Mountain.Peaks[0].V), Mountain.River[0]);
        Assert.True(Mountain.River.Count > 2);
        Assert.All(Mountain.River.Zip(Mountain.River.Skip(1)),
            step => Assert.True(Mountain.SampleSmooth(step.Second.U, step.Second.V) < Mountain.SampleSmooth(step.First.U, step.First.V)));
    }

    [Fact]
    public void Classify_TagsWinThenCliffPeakAndSaddle()
    {
        // The hand-placed tags are the mountain's: the plain, gentle everywhere, has no cliff
        // at the cliff tag's point.
        TerrainField plain = new(TerrainKind.Plain, 192);
        Assert.Equal(TerrainFeature.Cliff, TerrainAnalyzer.Classify(Mountain, 0.90, 0.45));
        Assert.NotEqual(TerrainFeature.Cliff, TerrainAnalyzer.Classify(plain, 0.90, 0.45));
        Assert.Equal(TerrainFeature.Slope, TerrainAnalyzer.Classify(plain, 0.50, 0.90));

        // Points outside every tag: the top edge of the eastern cliff, the second summit the
        // field finds for itself, and the dip between the small north-east hill and the cliff.
        Assert.Equal(TerrainFeature.None, Mountain.TagAt(Mountain.Peaks[1].U, Mountain.Peaks[1].V));
        Assert.Equal(TerrainFeature.Cliff, TerrainAnalyzer.Classify(Mountain, 0.90, 0.183));
        Assert.Equal(TerrainFeature.Peak, TerrainAnalyzer.Classify(Mountain, Mountain.Peaks[1].U, Mountain.Peaks[1].V));
        Assert.Equal(TerrainFeature.Saddle, TerrainAnalyzer.Classify(Mountain, 0.85, 0.225));
    }

    [Fact]
    public void Basin_IsFlatAtItsCentreAndNotchedAtItsRim()
    {
        TerrainField basin = new(TerrainKind.Basin, 192);
        for (int y = 0; y < 192; y++)
            for (int x = 0; x < 192; x++)
                if (Math.Sqrt(Math.Pow(x / 191.0 - 0.5, 2) + Math.Pow(y / 191.0 - 0.5, 2)) * 2 < 0.1)
                    Assert.InRange(basin.Heights[y, x], 100f, 220f);

        // The notch opens on the bearing 0.5 rad from the u axis; the rim across stays whole.
        (double du, double dv) = (0.5 * Math.Cos(0.5), 0.5 * Math.Sin(0.5));
        Assert.True(basin.SampleSmooth(0.5 + du, 0.5 + dv) < basin.SampleSmooth(0.5 - du, 0.5 - dv) - 200);
    }

    [Fact]
    public void TintAndBandName_ChangeAtTheSameHeights()
    {
        var previous = (Colour: TerrainAnalyzer.ColorForHeight(-1f, 0, 0), Name: TerrainAnalyzer.BandName(-1f));
        int changes = 0;
        for (float h = 0f; h <= 2000f; h += 0.5f)
        {
            var current = (Colour: TerrainAnalyzer.ColorForHeight(h, 0, 0), Name: TerrainAnalyzer.BandName(h));
            Assert.Equal(previous.Colour != current.Colour, previous.Name != current.Name);
            if (previous.Name != current.Name) changes++;
            previous = current;
        }
        Assert.Equal(8, changes);
    }
}
