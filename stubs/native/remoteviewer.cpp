// Stand-in for the recording engine's CRemoteViewer in "vigilrecorder" (005 ATLVIGILLib): the live and
// playback daemons. Listening opens a TCP listener on the daemon's port; each connection is offered
// to the registered ConnectionRequest callback and then closed (there is no video to stream).
#include "common.h"
#include <arpa/inet.h>
#include <cerrno>
#include <netinet/in.h>
#include <sys/socket.h>
#include <thread>
#include <unistd.h>

typedef void (*ConnectionRequest)(int daemon, const char* address, int32_t* allow);

struct Viewer : Obj {
  ConnectionRequest callback = nullptr;
  std::map<int, int> fds;
  std::map<int, std::thread> threads;
  ~Viewer() override {
    while (!fds.empty()) stop(fds.begin()->first);
  }
  void stop(int d) {
    shutdown(fds[d], SHUT_RDWR);   // wakes accept()
    threads[d].join();
    close(fds[d]);
    fds.erase(d);
    threads.erase(d);
  }
  void serve(int d, int fd) {
    for (;;) {
      sockaddr_in a {};
      socklen_t len = sizeof a;
      int c = accept(fd, (sockaddr*)&a, &len);
      if (c < 0) {
        if (errno == EINTR || errno == ECONNABORTED) continue;
        return;
      }
      char ip[INET_ADDRSTRLEN] = "";
      inet_ntop(AF_INET, &a.sin_addr, ip, sizeof ip);
      int32_t allow = 1;
      ConnectionRequest cb;
      {
        std::lock_guard<std::mutex> g(m);
        cb = callback;
      }
      if (cb) cb(d, ip, &allow);
      close(c);
    }
  }
};
NEWDEL(CRemoteViewer_, Viewer)

static const char* PORTS[] = {"", "IPPortData", "IPPortLive", "IPPortPlayback", "IPPortCameraControl", "IPPortHTTP", "IPPortDiagnostic"};

EXPORT int CRemoteViewer__get_LocalPort(Viewer* v, int d) {
  std::string p = v->get(key("LocalPort", d));
  return !p.empty() ? val<int>(p) : d > 0 && d < 7 ? setting_int(PORTS[d]) : 0;
}
EXPORT void CRemoteViewer__put_LocalPort(Viewer* v, int d, int port) { v->set(key("LocalPort", d), str(port)); }
EXPORT BOOL CRemoteViewer__get_Listening(Viewer* v, int d) { return v->fds.count(d) > 0; }
EXPORT void CRemoteViewer__put_Listening(Viewer* v, int d, BOOL on) {
  if (!on && v->fds.count(d)) v->stop(d);
  if (!on || v->fds.count(d)) return;
  int fd = socket(AF_INET, SOCK_STREAM | SOCK_CLOEXEC, 0), one = 1;
  setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
  sockaddr_in a {};
  a.sin_family = AF_INET;
  a.sin_addr.s_addr = htonl(INADDR_ANY);
  a.sin_port = htons((uint16_t)CRemoteViewer__get_LocalPort(v, d));
  if (bind(fd, (sockaddr*)&a, sizeof a) != 0 || listen(fd, 16) != 0) {
    close(fd);
    return;
  }
  v->fds[d] = fd;
  v->threads[d] = std::thread(&Viewer::serve, v, d, fd);
}
EXPORT int CRemoteViewer__get_SessionInfo(Viewer*, int, I64) { return 0; }   // no session stays open
EXPORT void CRemoteViewer__RegisterConnectionRequestCallback(Viewer* v, ConnectionRequest cb) {
  std::lock_guard<std::mutex> g(v->m);
  v->callback = cb;
}
EXPORT void CRemoteViewer__ResetConnectionRequestCallback(Viewer* v) { CRemoteViewer__RegisterConnectionRequestCallback(v, nullptr); }
PUTX(CRemoteViewer, int, MaxConnections)
NOP(CRemoteViewer__put_MessageWindow, Obj*, int, I64)
NOP(CRemoteViewer__Disconnect, Obj*, int, int)
