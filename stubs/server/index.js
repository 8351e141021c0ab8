// Stand-in for the Workday MCP server (a Node.js program that is not part of this project and
// can't be had here). The installer copies it to <install folder>\server and the ChatGPT config
// starts it as `node.exe index.js`. It only reads the settings file that the config names and says
// which settings it found; it offers no tools.
const fs = require("fs");
const file = process.env.TORVANO_SETTINGS;
const keys = fs.readFileSync(file, "utf8").split(/\r?\n/).filter((l) => l.includes("=")).map((l) => l.split("=")[0]);
process.stderr.write("TorvaNo server stand-in: read " + keys.join(", ") + " from " + file + "\n");
