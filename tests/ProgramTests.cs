/*
 * End-to-end tests that write a JSON job, run the built SqlCopy.dll through dotnet, and check the
 * exit code and the resulting database. A shared temporary directory holds the source database,
 * with tables a and b, created once in the static constructor. Each test writes to its own
 * destination file.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

public class ProgramTests
{
    static string Dir = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Rows flattens table a into one string, so rows (1,'x') and (2,NULL) give "1x,2-".
    /// </summary>
    const string Create = "CREATE TABLE a(id, name); CREATE TABLE b(id)", Rows = "SELECT group_concat(id || ifnull(name, '-')) FROM a";

    static ProgramTests()
    {
        Sql("src.db", Create + "; INSERT INTO a VALUES (1, 'x'), (2, NULL); INSERT INTO b VALUES (1)");
    }

    static string Sql(string db, string sql)
    {
        using var c = new SqliteConnection("Data Source=" + Path.Combine(Dir, db));
        c.Open();
        return new SqliteCommand(sql, c).ExecuteScalar()?.ToString();
    }

    static int Run(params string[] args)
    {
        // The dll path goes first, followed by the test's own arguments.
        var p = Process.Start("dotnet", args.Prepend(Path.Combine(AppContext.BaseDirectory, "SqlCopy.dll")));
        p.WaitForExit();
        return p.ExitCode;
    }

    // Copies src.db to dst; a table written "-name" is not selected.
    static int Copy(string dst, string pre, string post, params string[] tables)
    {
        var file = Path.Combine(Dir, dst + ".json");
        File.WriteAllText(file, JsonSerializer.Serialize(new
        {
            SourceConnectionString = "Data Source=" + Path.Combine(Dir, "src.db"),
            DestinationConnectionString = "Data Source=" + Path.Combine(Dir, dst),
            PreCopySql = pre,
            PostCopySql = post,
            Tables = tables.Select(t => new { Name = t.Trim('-'), Selected = t[0] != '-' })
        }));
        return Run(file);
    }

    [Fact]
    public void ArgumentErrors()
    {
        Assert.Equal(253, Run("--unknown"));
        Assert.Equal(252, Run());
        Assert.Equal(251, Run("missing.json"));
    }

    [Fact]
    public void CopiesSelectedTables()
    {
        // The destination starts empty, so the pre-copy SQL creates the tables. The post-copy
        // update turning x into y shows it ran after the copy.
        Assert.Equal(0, Copy("job.db", Create, "UPDATE a SET name = 'y' WHERE id = 1", "a", "-b"));
        Assert.Equal("1y,2-", Sql("job.db", Rows));
        Assert.Equal("0", Sql("job.db", "SELECT count(*) FROM b"));
    }

    [Fact]
    public void FailingSteps()
    {
        Assert.Equal(254, Copy("pre.db", "bad", null, "a"));
        Assert.Equal("0", Sql("pre.db", "SELECT count(*) FROM sqlite_master"));
        // The missing table gives 255, yet table a is still copied.
        Assert.Equal(255, Copy("table.db", Create, null, "missing", "a"));
        Assert.Equal("1x,2-", Sql("table.db", Rows));
        Assert.Equal(255, Copy("post.db", Create, "bad", "a"));
    }
}
