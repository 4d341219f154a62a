// Stand-in for the MAC address library "vigilmac" (005 ATLMACLib): the MAC of this machine's first
// network interface (a physical one when there is one), as 12 uppercase hex digits.
#include "common.h"
#include <dirent.h>
#include <algorithm>
#include <fstream>
#include <unistd.h>

EXPORT int GetMacAddress(char* out, int cap) {
  std::vector<std::string> names;
  if (DIR* d = opendir("/sys/class/net")) {
    while (dirent* e = readdir(d)) names.push_back(e->d_name);
    closedir(d);
  }
  std::sort(names.begin(), names.end());
  for (int physical = 1; physical >= 0; physical--)
    for (auto& n : names) {
      std::string base = "/sys/class/net/" + n, mac, hex;
      if (n[0] == '.' || n == "lo" || (physical && access((base + "/device").c_str(), F_OK) != 0)) continue;
      std::getline(std::ifstream(base + "/address"), mac);
      for (char c : mac) if (c != ':') hex += (char)toupper(c);
      if (hex.size() != 12 || hex == "000000000000" || cap < 13) continue;
      memcpy(out, hex.c_str(), 13);
      return 12;
    }
  return 0;
}
