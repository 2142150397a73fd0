const log = import.meta.Log;
log.infoAsync("Hello {Name}", ["Ann"]);
log.debugAsync("{Count} modules loaded in {Ms} ms", [1, 12]);
log.warnAsync("Disk at {Percent}%", 91);
