// Stand-in for the file mover library "vigilfilemover" (005 ATLFILEMOVERLib): MoveFiles copies the
// source file to each destination (and removes the source when asked) before it returns.
#include "common.h"
#include <filesystem>

namespace fs = std::filesystem;
enum { END_NORMAL = 1, END_FILE_NOT_FOUND = 3, END_OTHER_ERROR = 4 };   // eFileMoverThreadStatus

NEWDEL(CFileMover_, Obj)
GET(CFileMover, I64, FileMoveProgress)
GET(CFileMover, I64, FileMoveTotalBytes)
GET(CFileMover, int, FileMoverThreadStatus)
PUT(CFileMover, BOOL, CancelCopy)
EXPORT BOOL CFileMover__MoveFiles(Obj* s, I64, const char* src, Variant dest, BOOL deleteSrc) {
  std::error_code ec;
  auto size = fs::file_size(str(src), ec);
  s->set("FileMoveTotalBytes", str((long long)size));
  s->set("FileMoveProgress", "0");
  if (ec) { s->set("FileMoverThreadStatus", str(END_FILE_NOT_FOUND)); return 0; }
  for (auto& d : var_elements(dest.data))
    if (!fs::copy_file(str(src), d, fs::copy_options::overwrite_existing, ec)) { s->set("FileMoverThreadStatus", str(END_OTHER_ERROR)); return 0; }
  if (deleteSrc) fs::remove(str(src), ec);
  s->set("FileMoveProgress", str((long long)size));
  s->set("FileMoverThreadStatus", str(END_NORMAL));
  return 1;
}
