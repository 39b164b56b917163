// Stand-in for the game's remote-control server: logs the devices and their events, sends the commands typed on stdin.
const http = require('http').createServer();
const io = new (require('socket.io').Server)(http);
const port = Number(process.argv[2] || process.env.PORT || 4567);
const commands = ['up', 'down', 'center', 'start', 'pause', 'stop', 'random', 'clean', 'nextMode', 'loadDownloadManager', 'change_scene'];

io.on('connection', s => {
  console.log(`connected ${s.id} ${s.handshake.address}`);
  s.onAny((ev, ...args) => console.log([`event ${s.id} ${ev}`, ...args.map(a => JSON.stringify(a))].join(' ')));
  s.on('disconnect', reason => console.log(`disconnected ${s.id} ${reason}`));
});
http.listen(port, '127.0.0.1', () => console.log(`listening 127.0.0.1:${http.address().port}`));

process.stdin.on('error', () => {});
require('readline').createInterface({ input: process.stdin }).on('line', line => {
  const [cmd, arg] = line.trim().split(/\s+/);
  if (!cmd) return;
  if (!commands.includes(cmd)) return console.log(`unknown ${cmd}; commands: ${commands.join(' ')}`);
  const data = cmd === 'start' ? [{ difficulty: Number(arg) }] : cmd === 'change_scene' ? [{ scene: arg }] : [];
  io.emit(cmd, ...data);
  console.log(`sent ${[cmd, ...data.map(d => JSON.stringify(d))].join(' ')} to ${io.engine.clientsCount} device(s)`);
});
