/*
 * Keeps a list of path prefixes excluded from push-down for one project and stores it in the
 * project's user setting "PushDownExclusionList". ReadSettings builds the list and must run before
 * any lookup or edit, because the constructor leaves it null. AddPath and DeletePath change it in
 * memory, and WriteSettings saves it back as one semicolon-joined string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;
using VSLangProj;

using System.Text;
using System.IO;
using System.Collections;
using System.ServiceModel;


namespace SPVisualDev.VSAddin
{	
	public class PushDownManager
	{
		private SpecialProject m_project;
		private List<string> m_exclude_path_list;
        private SPVisualDev.Services.IMainService bw;

        public PushDownManager(SpecialProject project)
        {
            this.m_project = project;
        }

        public SPVisualDev.Services.IMainService RemoteService
        {
            get { return this.bw; }
            set { this.bw = value; }
        }
        public IList<string> ExcludedPaths { get { return this.m_exclude_path_list; } }

		#region private methods: Init()

		private void Init()
		{
			this.m_exclude_path_list = new List<string>();			
		}

		#endregion

		#region public methods

		public bool IsPathExcluded(string Path)
		{
			// Matches by prefix and ignores case, so an entry "lists" excludes "Lists\Tasks" as
			// well.
			string Result = m_exclude_path_list.Find(s => Path.StartsWith(s, StringComparison.OrdinalIgnoreCase));

			return (Result != null);
		}

		public void AddPath(string Path, bool IgnoreIfExists)
		{
			string s = Path.ToLower();

			// Removes the same path and every path beneath it before adding. For example, adding
			// "Lists" over "lists" and "lists\a" leaves only "lists".
			List<string> l = this.m_exclude_path_list.FindAll(CurrentPath => CurrentPath.ToLower() == s || CurrentPath.ToLower().StartsWith(s + @"\"));

			foreach (string sOld in l)
			{
				this.m_exclude_path_list.Remove(sOld);
			}

			this.m_exclude_path_list.Add(s);
		}

		public void DeletePath(string Path, bool Recursive)
		{
			string s = Path.ToLower();

			// Without Recursive, only the exact path is removed. With it, entries under the path
			// such as "lists\a" are removed too.
			List<string> l = this.m_exclude_path_list.FindAll(CurrentPath => (CurrentPath.ToLower() == s || (Recursive && CurrentPath.ToLower().StartsWith(s + @"\"))));

			foreach (string sOld in l)
			{
				this.m_exclude_path_list.Remove(sOld);
			}
		}

		public void ReadSettings()
		{
			// Without a project, the list keeps its current value, which may still be null.
			if (this.m_project == null) return;
			this.Init();

			string pushDownList = this.m_project.GetUserSettingsValue("PushDownExclusionList");

			if (String.IsNullOrEmpty(pushDownList))
			{
				this.m_exclude_path_list = new List<string>();
				return;
			}
			// Splits the entries on semicolons, mirroring the join in WriteSettings.
			string[] ExcludedPaths = pushDownList.Split(';');
			this.m_exclude_path_list = new System.Collections.Generic.List<string>(ExcludedPaths);
		}


        public void WriteSettings()
        {
			StringBuilder List = new StringBuilder();

			foreach (string Path in this.m_exclude_path_list)
			{
				if (List.Length > 0)
				{
					List.Append(";" + Path);
				}
				else
				{
					List.Append(Path);
				}
			}

			this.m_project.SetUserSettingsValue("PushDownExclusionList", List.ToString(), true);
        }

		#endregion

	}
}
