-- Local XMPP server for the IM test (started by .ci/run): plain-text login over plain TCP,
-- 127.0.0.1 only, one virtual host. Data, pid and log go to $PROSODY_DIR (a temp folder).
run_as_root = true
data_path = ENV_PROSODY_DIR
pidfile = ENV_PROSODY_DIR .. "/prosody.pid"
log = { info = ENV_PROSODY_DIR .. "/prosody.log" }
certificates = ENV_PROSODY_DIR

modules_enabled = { "roster", "saslauth", "posix" }
modules_disabled = { "s2s" }
interfaces = { "127.0.0.1" }
c2s_ports = { 15222 }
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
authentication = "internal_plain"

VirtualHost "im.test"
