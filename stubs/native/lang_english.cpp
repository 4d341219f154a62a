// Stand-in for the English language module lang_English.so that 007 Languages.LoadLanModule opens:
// it holds no strings, so every id gives "" (and 007 shows "[id]NoStr").
extern "C" __attribute__((visibility("default"))) void get_lang_text(unsigned, const char** out, int* length) {
  *out = "";
  if (length) *length = 0;
}
