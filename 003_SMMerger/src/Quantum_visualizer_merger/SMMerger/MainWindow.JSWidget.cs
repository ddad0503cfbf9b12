/*
 * Holds one widget constructor call found in a script file: its type, where its "new" starts, its
 * full constructor text and the ID read from it. Callers set Type, IndexInFile and
 * CtorDeclaration, then call Initialize. Initialize copies the constructor text into
 * NewCtorDeclaration and extracts the ID from the first brace-wrapped argument. Only the Type and
 * ID setters raise PropertyChanged.
 */
using System.ComponentModel;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using System;

namespace SMMerger
{
	public partial class MainWindow
	{
		public class JSWidget : INotifyPropertyChanged, INotifyCollectionChanged
		{

			/// <summary>
			/// Stays -1 until it is set; getWidgetData uses it as the offset where the widget's
			/// statement starts.
			/// </summary>
			private int indexInFile = -1;

			public int IndexInFile
			{
				get
				{
					return indexInFile;
				}

				set
				{
					if (indexInFile == value)
						return;

					indexInFile = value;
				}
			}

			private string ctorDeclaration = string.Empty;

			public string CtorDeclaration
			{
				get
				{
					return ctorDeclaration;
				}

				set
				{
					if (ctorDeclaration == value)
						return;

					ctorDeclaration = value;
				}
			}

			private string newCtorDeclaration = string.Empty;

			public string NewCtorDeclaration
			{
				get
				{
					return newCtorDeclaration;
				}

				set
				{
					if (newCtorDeclaration == value)
						return;

					newCtorDeclaration = value;
				}
			}

			protected string oldType;

			public string Type
			{
				get
				{
					return oldType;
				}

				set
				{
					if (oldType == value)
						return;

					oldType = value;

					if (PropertyChanged != null)
						PropertyChanged (this, new PropertyChangedEventArgs ("Type"));
				}
			}

			protected string id;

			public string ID
			{
				get
				{
					return id;
				}

				set
				{
					if (id == value)
						return;

					id = value;

					if (PropertyChanged != null)
						PropertyChanged (this, new PropertyChangedEventArgs ("ID"));
				}
			}

			public virtual event PropertyChangedEventHandler PropertyChanged;

			private string basicConfig = string.Empty;

			/// <summary>
			/// Does nothing when CtorDeclaration is empty, so CtorDeclaration must be set first. ID
			/// stays null unless each regex step below finds exactly one match.
			/// </summary>
			public void Initialize ()
			{
				if (!string.IsNullOrEmpty (ctorDeclaration))
				{
					NewCtorDeclaration = ctorDeclaration;
					// Matches three brace-wrapped blocks separated by commas and optional line
					// breaks or spaces, followed by ')'. Singleline lets '.' cross lines, so
					// multi-line arguments still match. Group 1 becomes basicConfig.
					string basicConfPtr = @"{(.*)}[\r?\n ]*,[\r?\n ]*{(.*)}[\r?\n ]*,[\r?\n ]*{(.*)}\)";

					var basicConfRegex = new Regex (basicConfPtr, RegexOptions.IgnoreCase | RegexOptions.Singleline);
					MatchCollection widgetMatch = basicConfRegex.Matches (ctorDeclaration);
					if (widgetMatch.Count == 1)
					{
						if (widgetMatch [0].Groups.Count == 4)
						{
							Group gr1 = widgetMatch [0].Groups [1];
							basicConfig = gr1.Value;
						}
					}

					// Without a first argument block there is nothing to search for an ID.
					if (string.IsNullOrEmpty (basicConfig))
						return;

					// double/single quotes
					string quotedIdPattern = @"\""id\""[ ]*:[ ]*(""[a-zA-Z0-9_]+"")";
					string bareIdPattern = @"\""id\""[ ]*:[ ]*([a-zA-Z0-9_]+)";

					// A quoted value wins, with its quotes stripped: "id": "btnOk" gives btnOk. If
					// the quoted form is not found exactly once, the bare form "id": btnOk is
					// tried. IgnoreCase also accepts "ID" as the key.
					var quotedIdRegex = new Regex (quotedIdPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
					MatchCollection matches = quotedIdRegex.Matches (basicConfig);
					if (matches.Count == 1)
					{
						Match m = matches [0];
						if (m.Success)
						{
							if (m.Groups.Count == 2)
							{
								ID = m.Groups [1].Value.Replace ("\"", "");
							}
						}
					}
					else
					{
						var bareIdRegex = new Regex (bareIdPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
						MatchCollection matches2 = bareIdRegex.Matches (basicConfig);
						if (matches2.Count == 1)
						{
							Match m = matches2 [0];
							if (m.Success)
							{
								if (m.Groups.Count == 2)
								{
									ID = m.Groups [1].Value;
								}
							}
						}
					}
				}
			}

			public virtual event NotifyCollectionChangedEventHandler CollectionChanged;

		}
	}
}
