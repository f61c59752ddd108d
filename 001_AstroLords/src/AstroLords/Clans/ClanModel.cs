/*
 * Holds the client-side state of one clan: its members with their roles, its skill levels, and
 * buffable limits on members and invites. ClanModel.UpdateFrom merges a fresh server copy into the
 * existing objects and notifies observers, so views bound to them stay valid.
 */
using Astrolords.Datatypes;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Observers;
using AstroLords.Player;


namespace AstroLords.Clans
{
	public class ClanMemberModel : Observable
	{
		public ClanMemberModel(string name, string role)
		{
			Name = name;
			Role = role;
		}

		public string Name { get; private set; }
		public string Role { get; private set; }
		public string LocalizedRole
		{
			// The role string is inserted into a localization key pattern, for example role
			// "leader" gives "CLAN_ROLE_leader_TITLE".
			get { return AstroLordsLocalization.getFormat("CLAN_ROLE_{0}_TITLE", Role); }
		}

		public void UpdateFrom(ClanMemberModel member)
		{
			Name = member.Name;
			Role = member.Role;
			NotifyObservers();
		}
	}

	public class ClanModel : Observable
	{
		readonly List<ClanMemberModel> _members;
		readonly Dictionary<string, int> _skills;

		public ClanModel(string name, List<ClanMemberModel> members, Dictionary<string, int> skills)
		{
			_skills = new Dictionary<string, int>();
			InitBuffables();

			Name = name;
			if(members != null)
			{
				_members = members;
				// Members wraps the same list as _members, so later adds and removes through
				// _members show up through Members.
				Members = new ReadonlyList<ClanMemberModel>(_members);
			}
			_skills = skills;
		}

		public string Name { get; private set; }
		public ReadonlyList<ClanMemberModel> Members { get; private set; }

		/// <summary>
		/// Skills missing from the dictionary count as level 0, so the first purchase asks for
		/// level 1.
		/// </summary>
		public int GetSkillLevel(string skillName)
		{
			int level;
			if (_skills.TryGetValue(skillName, out level))
			{
				return level;
			}
			return 0;
		}

		public IEnumerable<string> Skills
		{
			get { return _skills.Keys; }
		}


		BuffableInt _maxCapacity;
		public int MembersCapacity
		{
			get { return _maxCapacity.Value; }
		}

		BuffableInt _maxInvites;
		public int MaxInvites
		{
			get { return _maxInvites.Value; }
		}

		/// <summary>
		/// Both limits start from the config values and are registered under string ids tied to the
		/// current player, so clan buffs can raise them; this needs PlayerModel.CurrPlayer to be
		/// set before any ClanModel is built.
		/// </summary>
		void InitBuffables()
		{
			_maxCapacity = new BuffableInt(ClanConfig.Instance.MaxMembers, "CLAN/MAX_MEMBERS", PlayerModel.CurrPlayer.Id, new PredicatesCollection());
			_maxInvites = new BuffableInt(ClanConfig.Instance.MaxInvites, "CLAN/MAX_INVITES", PlayerModel.CurrPlayer.Id, new PredicatesCollection());
		}




		/// <summary>
		/// Returns the first member holding the configured leader role, or an empty string if none
		/// does.
		/// </summary>
		public string LeaderName
		{
			get
			{
				foreach (var member in _members)
				{
					if(member.Role == ClanConfig.Instance.LeaderRole)
					{
						return member.Name;
					}
				}
				return string.Empty;
			}
		}
		public ClanMemberModel GetMember(string name)
		{
			foreach (var member in _members)
			{
				if(member.Name == name)
				{
					return member;
				}
			}
			return null;
		}

		/// <summary>
		/// Merges in place instead of replacing, so existing member objects and their observers
		/// survive. For example, current [A, B] merged with updated [B, C] updates B, appends C,
		/// then removes A, leaving [B, C]; skills are replaced outright.
		/// </summary>
		public void UpdateFrom(ClanModel updatedClan)
		{
			Name = updatedClan.Name;
			foreach(ClanMemberModel updatedClanMember in updatedClan.Members)
			{
				var currClanMember = GetMember(updatedClanMember.Name);
				if(currClanMember != null)
				{
					currClanMember.UpdateFrom(updatedClanMember);
				}
				else
				{
					_members.Add(updatedClanMember);
				}
			}
			// The loop runs backward so RemoveAt does not shift items that have not been checked
			// yet.
			for (int i = _members.Count - 1; i >= 0; i--)
			{
				if(updatedClan.GetMember(_members[i].Name) == null)
				{
					_members.RemoveAt(i);
				}
			}

			_skills.Clear();
			foreach (var keyValuePair in updatedClan._skills)
			{
				_skills.Add(keyValuePair.Key, keyValuePair.Value);
			}
			NotifyObservers();
		}

		public void RemoveMember(string name)
		{
			// Removes every member with that exact name; observers are notified even if nothing
			// matched.
			for (var i = _members.Count - 1; i >= 0; i--)
			{
				if(_members[i].Name == name)
				{
					_members.RemoveAt(i);
				}
			}
			NotifyObservers();
		}

		public void AddMember(string name)
		{
			var member = new ClanMemberModel(name, ClanConfig.Instance.DefaultClanRole);
			_members.Add(member);
			NotifyObservers();
		}

		public void IncSkill(string name)
		{
			// An unknown skill starts at level 1, matching GetSkillLevel's 0 plus one.
			if(_skills.ContainsKey(name))
			{
				_skills[name]++;
			}
			else
			{
				_skills.Add(name, 1);
			}
			NotifyObservers();
		}
	}
}
