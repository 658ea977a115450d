-- Stand-in server part: when the team file (groups_file, kept by the REST backend stand-in) changes, reload mod_groups
-- and push the changed contacts (and their current presence) to users who are online, so no prosody reload is needed.
local st = require "util.stanza";
local jid_split = require "util.jid".split;
local modulemanager = require "core.modulemanager";
local rostermanager = require "core.rostermanager";

local host = module.host;
local file = module:get_option_path("groups_file", nil, "config");
if not file then return; end

local function read_file()
	local f = io.open(file, "r");
	if not f then return ""; end
	local text = f:read("*a");
	f:close();
	return text;
end

local last = read_file();

local function refresh()
	modulemanager.reload(host, "groups");
	local h = prosody.hosts[host];
	h.roster_cache = nil; -- rosters of offline users, loaded with the old groups
	for username, user in pairs(h.sessions) do
		local old = user.roster or {};
		user.roster = nil;
		local roster = rostermanager.load_roster(username, host);
		for _, session in pairs(user.sessions) do session.roster = roster; end
		for jid, item in pairs(roster) do
			if jid and not old[jid] then
				rostermanager.roster_push(username, host, jid);
				local node, chost, resource = jid_split(jid);
				local contact = node and chost == host and not resource and h.sessions[node];
				if contact then
					for _, csession in pairs(contact.sessions) do
						if csession.presence then
							for _, session in pairs(user.sessions) do
								if session.presence then
									local p = st.clone(csession.presence);
									p.attr.from, p.attr.to = csession.full_jid, session.full_jid;
									session.send(p);
								end
							end
						end
					end
				end
			end
		end
		for jid in pairs(old) do
			if jid and not roster[jid] then rostermanager.roster_push(username, host, jid); end
		end
	end
	module:log("info", "Team roster reloaded from %s", file);
end

module:add_timer(1, function()
	local text = read_file();
	if text ~= last then
		last = text;
		local ok, err = pcall(refresh);
		if not ok then module:log("error", "Team roster reload failed: %s", err); end
	end
	return 1;
end);
