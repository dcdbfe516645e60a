using DortaZa;
using Xunit;

public class Note : SQLiteTableBase
{
    public string Text { get; set; }
}

public class SmokeTests
{
    [Fact]
    public void Db()
    {
        new DortaZa.Application();
        var dal = new DataAccessLayer(System.IO.Path.GetTempFileName());
        dal.Database.CreateTable<Note>();
        dal.SaveItem(new Note { Key = "a", Text = "x" });
        Assert.Equal("x", dal.GetItem<Note>("A").Text);
    }
}
