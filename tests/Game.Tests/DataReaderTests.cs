/*
 * Tests four table readers: a CSV loaded by resource path, the factory's stage workbook found
 * relative to the working directory, a sheet component that fetches a visualization-query answer
 * over HTTP, and the localized-text lookup chosen by device language. For the HTTP case,
 * SheetService is a loopback HttpListener that serves one fixed body and records the request path.
 * That lets the test check both the URL the component built and the cells it parsed. Engine.Build
 * creates components, and each Engine.RunUntil result is asserted, so a wait that never succeeds
 * fails the test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The table readers: a CSV from Resources, the stage workbook, a Google sheet, the language sheet.
public class DataReaderTests : GameTest
{
	/// <summary>
	/// Resource path with no file extension, in the form CSVReader.Load is given it.
	/// </summary>
	const string LanguageSheet = "Datas/TGS_LittleMage_Language - LanguageSheet";

	[Fact]
	public void CsvReaderReadsTheShippedLanguageSheetCellByCell()
	{
		CSVReader csv = new CSVReader();

		Assert.True(csv.Load(LanguageSheet));
		// The cell asserts pin the sheet's header: "Key" first and "English" third.
		Assert.Equal(4, csv.ColCount);
		Assert.Equal("Key", csv.GetString(0, 0));
		Assert.Equal("English", csv.GetString(0, 2));
		Assert.Equal(0, csv.GetInt(0, 1));
		Assert.False(new CSVReader().Load("Datas/NoSuchSheet"));
	}

	[Fact]
	public void FactoryReadsTheStageWorkbookBesideTheGameFolder()
	{
		// as from a game folder beside "Datas", the way FactoryCtrl's path "../Datas/Stage.xlsx" looks for it
		string strGame = Path.Combine(AppContext.BaseDirectory, "Game");
		// The folder has to exist before it can become the working directory.
		Directory.CreateDirectory(strGame);
		// Restored in the finally block so later tests see the original directory even if Init
		// throws.
		string strWas = Directory.GetCurrentDirectory();
		FactoryCtrl factory = null;
		// The component is only built here; Init runs after the directory change so its relative
		// workbook path resolves from the new folder.
		Engine.Build(() => factory = new GameObject("Factory").AddComponent<FactoryCtrl>());
		try
		{
			Directory.SetCurrentDirectory(strGame);
			factory.Init();
		}
		finally
		{
			Directory.SetCurrentDirectory(strWas);
		}

		// Reads the factory's field named "reader" to reach the loaded workbook.
		ExcelReader reader = Play.Kit.Get<ExcelReader>(factory, "reader");
		Assert.Equal("Name", reader.GetString("Stage", 0, 1));
		Assert.Equal(3, reader.GetInt("Stage", 3, 0));
		Assert.Equal("stage_3", reader.GetString("Stage", 3, 1));
	}

	[Fact]
	public void GoogleSheetReadsTheKeysAndLanguagesOfAVisualizationAnswer()
	{
		// The body has a comment prefix, then setResponse wrapping a table whose first row is the
		// Key/language header and whose next two rows are keys.
		string strAnswer = "/*O_o*/\ngoogle.visualization.Query.setResponse({\"version\":\"0.6\",\"reqId\":\"0\",\"status\":\"ok\","
			+ "\"sig\":\"1\",\"table\":{\"cols\":[{\"id\":\"A\",\"label\":\"\",\"type\":\"string\"},{\"id\":\"B\",\"label\":\"\",\"type\":\"string\"},"
			+ "{\"id\":\"C\",\"label\":\"\",\"type\":\"string\"}],\"rows\":[{\"c\":[{\"v\":\"Key\"},{\"v\":\"Korean\"},{\"v\":\"English\"}]},"
			+ "{\"c\":[{\"v\":\"disc_Hello\"},{\"v\":\"안녕\"},{\"v\":\"Hello\"}]},{\"c\":[{\"v\":\"disc_Bye\"},{\"v\":\"잘 가\"},{\"v\":\"Bye\"}]}],"
			+ "\"parsedNumHeaders\":0}});";
		using (SheetService service = new SheetService(strAnswer))
		{
			GoogleSheet sheet = null;
			Engine.Build(() => sheet = new GameObject("GoogleSheet").AddComponent<GoogleSheet>());
			// Base plus "/spreadsheets/d/" plus this key gives exactly the path asserted below, so
			// the component joins the two fields without adding anything to the path.
			sheet.strSheetURL = service.BaseUrl + "/spreadsheets/d/";
			sheet.strSheetKey = "sheet-key/gviz/tq";
			bool bDone = false;
			// Set before the fetch starts so the completion callback can't be missed.
			sheet.After_create_data = () => bDone = true;

			// Returns before the data arrives; the answer is read over the following frames.
			sheet.GetAllDataFromSheet();

			Assert.True(Engine.RunUntil(() => bDone, 5f));
			Assert.Equal("/spreadsheets/d/sheet-key/gviz/tq", service.strAsked);
			Assert.Equal("Hello", sheet.GetText("disc_Hello", GoogleSheet.LanguageType_In_Sheet.Lang_Eng));
			Assert.Equal("잘 가", sheet.GetText("disc_Bye", GoogleSheet.LanguageType_In_Sheet.Lang_Kor));
			// The header row is not kept as an entry, and a missing key throws rather than
			// yielding a default.
			Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => sheet.GetText("Key", GoogleSheet.LanguageType_In_Sheet.Lang_Eng));
		}
	}

	[Fact]
	public void LocalizedTextsFollowTheDeviceLanguageWithJapaneseReadAsEnglish()
	{
		// Set before the component is built because it picks its language on start-up, which the
		// Step below runs.
		Engine.SetSystemLanguage(SystemLanguage.Japanese);
		Engine.Build(() => new GameObject("LocalizedDiscription").AddComponent<LocalizedDiscription>());
		Engine.Step();

		Assert.Equal(LocalizedDiscription.Local_Type.Local_Eng, LocalizedDiscription.eType);
		Assert.Equal("Tuto Ment1", LocalizedDiscription.GetDiscript("disc_Tuto_Ment1"));
		// Unlike GoogleSheet.GetText, a missing key gives this fixed text instead of throwing.
		Assert.Equal("can't find key", LocalizedDiscription.GetDiscript("disc_NoSuchKey"));
	}
}

// A sheet service on this machine: answers every GET with one text, and keeps the path asked.
sealed class SheetService : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly string strAnswer;
	public readonly string BaseUrl;
	public string strAsked;

	public SheetService(string _answer)
	{
		strAnswer = _answer;
		// Port 0 has the OS pick a free loopback port; the probe is stopped so HttpListener can
		// bind that port itself.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		BaseUrl = "http://127.0.0.1:" + nPort;
		// HttpListener prefixes must end with "/".
		listener.Prefixes.Add(BaseUrl + "/");
		listener.Start();
		// Serving runs on the thread pool, so the constructor returns once listening starts.
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			// Dispose closes the listener, which makes the pending GetContextAsync throw; that
			// ends the loop.
			try { ctx = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			// Overwritten on each request, so this field holds the last path asked for;
			// AbsolutePath leaves out any query string.
			strAsked = ctx.Request.Url.AbsolutePath;
			// UTF-8, matching the declared charset, so the non-ASCII cells reach the reader
			// intact.
			byte[] bytes = Encoding.UTF8.GetBytes(strAnswer);
			ctx.Response.ContentType = "text/javascript; charset=utf-8";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	public void Dispose()
	{
		listener.Close();
	}
}
