-- Stand-in for the app's XMPP server: prosody config (loopback, no TLS, plain auth), data under $TORBENIX_RUN/prosody.
local here = debug.getinfo(1, "S").source:match("^@(.*)[/\\][^/\\]*$") or "."
if not here:match("^/") then here = require("lfs").currentdir() .. "/" .. here end
local run = os.getenv("TORBENIX_RUN")
if not run or run == "" then run = here .. "/../../.data/run" end
local dir = run .. "/prosody"
os.execute("mkdir -p '" .. dir .. "/certs'")

data_path = dir
pidfile = dir .. "/prosody.pid"
log = { info = dir .. "/prosody.log"; error = dir .. "/prosody.err" }
run_as_root = true
plugin_paths = { here .. "/modules" }
admin_socket = dir .. "/prosody.sock"

interfaces = { "127.0.0.1" }
c2s_ports = { 5222 }
c2s_require_encryption = false
s2s_ports = { }
allow_unencrypted_plain_auth = true
authentication = "internal_plain"
storage = "internal"
certificates = dir .. "/certs"

modules_enabled = {
	"roster"; "saslauth"; "disco"; "presence"; "ping"; "lastactivity";
	"groups"; "team_roster"; "offline"; "carbons"; "posix"; "admin_shell";
}
modules_disabled = { "tls"; "s2s"; "dialback"; "register" }

-- the team roster kept by the REST backend stand-in (mod_groups format: [Team] then one bare JID[=Name] a line)
local groups = dir .. "/groups.txt"
local f = io.open(groups, "a"); if f then f:close() end
groups_file = groups

VirtualHost "torbenix.local"
