/* Stand-in for the host's native weather receiver SDK NavSDK.dll (built as libNavSDK.so, which
   Mono loads for DllImport("NavSDK.dll")): serves the weather products found in its root dir.
   A product is <root>/<name>.xml holding <NavProduct><NavHdr><pid>, <Issued><date> and
   <Valid><date>, complete once it holds </NavProduct>; its other files are <name>.kml .inf
   .bin .src .bmp .txt (NavFiles bits 0x1..0x40); with <name>.bmp it is a one-plane raster.
   Dates are passed on as the XML holds them. Products already there are recovered by
   NavWxRecoverProducts; later ones are served by NavWxProduct, oldest issue date first. */
#include <dirent.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define MAXP 512
typedef struct { char base[512]; char xml[520]; time_t mtime; int pid, issued, valid, used; } prod_t;

static const char *exts[] = { "xml", "kml", "inf", "bin", "src", "bmp", "txt" };
static prod_t tab[MAXP];
static char root[400], filename[520];
static unsigned char enabled[256], palette[1024];
static int opened, error, last;
static FILE *wxlog;
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;

static void logp(const char *what, int idx)
{
  if (wxlog)
  {
    fprintf(wxlog, "%s %d pid %d issued %d %s\n", what, idx, tab[idx].pid, tab[idx].issued, tab[idx].xml);
    fflush(wxlog);
  }
}

static int exists(const char *base, const char *ext)
{
  char path[520];
  struct stat st;
  snprintf(path, sizeof path, "%s.%s", base, ext);
  return stat(path, &st) == 0;
}

static int tag_int(const char *s, const char *outer, const char *tag, int *v)
{
  const char *p = outer ? strstr(s, outer) : s;
  if (!p || !(p = strstr(p, tag)))
    return 0;
  *v = (int)strtoll(p + strlen(tag), NULL, 10);
  return 1;
}

/* Reads a product's header from the head of its XML; 0 if not a complete product XML. */
static int read_product(const char *path, prod_t *p)
{
  char head[8193], tail[65];
  FILE *f = fopen(path, "rb");
  if (!f)
    return 0;
  size_t n = fread(head, 1, 8192, f);
  head[n] = 0;
  fseek(f, -64, SEEK_END);
  size_t m = fread(tail, 1, 64, f);
  tail[m] = 0;
  fclose(f);
  const char *h = strstr(head, "<NavHdr");
  return h && strstr(n < 8192 ? head : tail, "</NavProduct>") && tag_int(h, NULL, "<pid>", &p->pid)
    && tag_int(h, "<Issued", "<date>", &p->issued) && tag_int(h, "<Valid", "<date>", &p->valid);
}

static int by_issued(const void *a, const void *b)
{
  const prod_t *x = a, *y = b;
  return x->issued != y->issued ? (x->issued < y->issued ? -1 : 1) : strcmp(x->base, y->base);
}

/* Finds the enabled products of the root dir not yet handed out, oldest first; -1 if no dir. */
static int scan(prod_t **found)
{
  DIR *d = opendir(root);
  if (!root[0] || !d)
  {
    if (d)
      closedir(d);
    return -1;
  }
  int n = 0, cap = 16;
  prod_t *list = malloc(cap * sizeof(prod_t));
  struct dirent *e;
  while ((e = readdir(d)))
  {
    size_t len = strlen(e->d_name);
    if (len < 5 || strcmp(e->d_name + len - 4, ".xml"))
      continue;
    prod_t p = { 0 };
    struct stat st;
    snprintf(p.base, sizeof p.base, "%s/%.*s", root, (int)len - 4, e->d_name);
    snprintf(p.xml, sizeof p.xml, "%s.xml", p.base);
    if (stat(p.xml, &st) != 0)
      continue;
    p.mtime = st.st_mtime;
    int known = 0;
    for (int i = 1; i < MAXP && !known; i++)
      known = tab[i].used && tab[i].mtime == p.mtime && !strcmp(tab[i].xml, p.xml);
    if (known || !read_product(p.xml, &p) || !enabled[p.pid & 0xFF])
      continue;
    if (n == cap)
      list = realloc(list, (cap *= 2) * sizeof(prod_t));
    list[n++] = p;
  }
  closedir(d);
  for (int i = 1; i < MAXP; i++)
    if (tab[i].used && !exists(tab[i].base, "xml"))
      tab[i].used = 0;
  qsort(list, n, sizeof(prod_t), by_issued);
  *found = list;
  return n;
}

static int add(const prod_t *p, const char *what)
{
  for (int k = 1; k < MAXP; k++)
  {
    int i = (last + k) % MAXP;
    if (i && !tab[i].used)
    {
      tab[i] = *p;
      tab[i].used = 1;
      last = i;
      logp(what, i);
      return i;
    }
  }
  error = 0x0003; /* NAV_INSUFFICIENT_RESOURCES_ERROR */
  return 0;
}

static prod_t *at(int idx)
{
  static prod_t none;
  return idx > 0 && idx < MAXP && tab[idx].used ? &tab[idx] : &none;
}

static int delete_files(int idx)
{
  int n = 0;
  char path[520];
  for (int i = 0; i < 7; i++)
  {
    snprintf(path, sizeof path, "%s.%s", tab[idx].base, exts[i]);
    n += unlink(path) == 0;
  }
  logp("deleted", idx);
  tab[idx].used = 0;
  return n;
}

/* Pid series by the names of src's NavPID flags: {flag, first pid, last pid}. */
static const int groups[][3] = {
  { 0x100, 0x01, 0x01 }, { 0x100, 0xC8, 0xC8 }, { 0x200, 0x05, 0x05 }, { 0x400, 0x02, 0x02 },
  { 0x800, 0x06, 0x06 }, { 0x1000, 0x10, 0x16 }, { 0x2000, 0x0E, 0x0E }, { 0x2000, 0x12, 0x12 },
  { 0x4000, 0x72, 0x7B }, { 0x8000, 0x97, 0xA0 }, { 0x10000, 0xB0, 0xB9 }, { 0x20000, 0x83, 0x8C },
  { 0x40000, 0x31, 0x37 }, { 0x80000, 0x71, 0x71 }, { 0x100000, 0x96, 0x96 },
  { 0x200000, 0xAF, 0xAF }, { 0x400000, 0x82, 0x82 }, { 0x800000, 0x30, 0x30 },
  { 0x1000000, 0x17, 0x17 }, { 0x2000000, 0x12, 0x14 } };

static int set_enabled(int flags, int on)
{
  pthread_mutex_lock(&mu);
  int pid = flags & 0xFF;
  for (int i = 0; i < 256; i++)
    if (pid == 0xFF || pid == i)
      enabled[i] = on;
  for (size_t g = 0; g < sizeof groups / sizeof groups[0]; g++)
    if (flags & groups[g][0])
      for (int i = groups[g][1]; i <= groups[g][2]; i++)
        enabled[i] = on;
  pthread_mutex_unlock(&mu);
  return 0;
}

int NavWxProductEnable(int pid) { return set_enabled(pid, 1); }
int NavWxProductDisable(int pid) { return set_enabled(pid, 0); }
int NavWxError(void) { return error; }
int NavWxCreateFiles(int mask) { return 0; }

int NavWxRootDir(const char *dir)
{
  pthread_mutex_lock(&mu);
  snprintf(root, sizeof root, "%s", dir ? dir : "");
  size_t n = strlen(root);
  if (n > 1 && (root[n - 1] == '/' || root[n - 1] == '\\'))
    root[n - 1] = 0;
  pthread_mutex_unlock(&mu);
  return 0;
}

int NavWxLog(const char *name)
{
  pthread_mutex_lock(&mu);
  if (wxlog)
    fclose(wxlog);
  wxlog = fopen(name, "a");
  pthread_mutex_unlock(&mu);
  return wxlog ? 0 : -1;
}

/* Zones in the AWIPS zone file: one a line. */
int NavWxAwips(const char *areafile, const char *zonefile)
{
  FILE *f = fopen(zonefile, "r");
  char line[1024];
  int n = 0;
  if (!f)
    return 0;
  while (fgets(line, sizeof line, f))
    n += strspn(line, " \t\r\n") < strlen(line);
  fclose(f);
  return n;
}

int NavWxRecoverProducts(void)
{
  prod_t *list;
  pthread_mutex_lock(&mu);
  int n = scan(&list), count = 0;
  for (int i = 0; i < n; i++)
    count += add(&list[i], "recovered") > 0;
  if (n >= 0)
    free(list);
  pthread_mutex_unlock(&mu);
  return count;
}

int NavWxNextProduct(int idx)
{
  pthread_mutex_lock(&mu);
  int i = idx < 0 ? 1 : idx + 1;
  while (i < MAXP && !tab[i].used)
    i++;
  pthread_mutex_unlock(&mu);
  return i < MAXP ? i : 0;
}

/* The receiver is the root dir: open while it exists. */
int NavWxOpen(const char *host, int port, int merge)
{
  pthread_mutex_lock(&mu);
  DIR *d = root[0] ? opendir(root) : NULL;
  opened = d != NULL;
  error = opened ? 0 : 0x0009; /* NAV_CANNOT_CONNECT_HOST_ERROR */
  if (d)
    closedir(d);
  pthread_mutex_unlock(&mu);
  return opened ? 1 : -1;
}

void NavWxClose(void)
{
  pthread_mutex_lock(&mu);
  opened = 0;
  if (wxlog)
    fclose(wxlog);
  wxlog = NULL;
  pthread_mutex_unlock(&mu);
}

/* Waits up to a second for the next product: its index, 0 if none came, -1 if the dir is gone. */
int NavWxProduct(void)
{
  for (int tries = 0; tries < 5; tries++)
  {
    prod_t *list;
    pthread_mutex_lock(&mu);
    int n = opened ? scan(&list) : -1, idx = 0;
    if (n > 0)
      idx = add(&list[0], "product");
    if (n >= 0)
      free(list);
    else
      error = opened ? 0x0009 : 0x000A; /* NAV_CANNOT_CONNECT_HOST_ERROR, NAV_INVALID_HANDLE_ERROR */
    pthread_mutex_unlock(&mu);
    if (n < 0)
      return -1;
    if (idx > 0 || n > 0)
      return idx;
    usleep(200000);
  }
  error = 0;
  return 0;
}

int NavWxPID(int idx) { return at(idx)->pid; }
int NavWxDateIssued(int idx) { return at(idx)->issued; }
int NavWxDateValid(int idx) { return at(idx)->valid; }

const char *NavWxFilename(int idx)
{
  pthread_mutex_lock(&mu);
  snprintf(filename, sizeof filename, "%s", at(idx)->xml);
  pthread_mutex_unlock(&mu);
  return filename;
}

int NavWxFilesCreated(int idx)
{
  pthread_mutex_lock(&mu);
  int mask = 0;
  for (int i = 0; i < 7 && at(idx)->used; i++)
    mask |= exists(tab[idx].base, exts[i]) << i;
  pthread_mutex_unlock(&mu);
  return mask;
}

int NavWxPlanes(int idx) { return (NavWxFilesCreated(idx) & 0x20) ? 1 : 0; }

int NavWxDeleteFiles(int idx)
{
  pthread_mutex_lock(&mu);
  int n = at(idx)->used ? delete_files(idx) : 0;
  pthread_mutex_unlock(&mu);
  return n;
}

/* Deletes the files of the products of pid issued before date. */
int NavWxAgeFiles(int date, int pid)
{
  int n = 0;
  pthread_mutex_lock(&mu);
  for (int i = 1; i < MAXP; i++)
    if (tab[i].used && tab[i].pid == pid && tab[i].issued < date)
      n += delete_files(i) > 0;
  pthread_mutex_unlock(&mu);
  return n;
}

/* The colour table (B, G, R, 0 per entry) of the BMP of the latest product of pid. */
const unsigned char *NavWxPalette(int pid, int *psize)
{
  unsigned char h[54];
  char path[520];
  int best = 0, n = 0;
  pthread_mutex_lock(&mu);
  for (int i = 1; i < MAXP; i++)
    if (tab[i].used && tab[i].pid == pid && exists(tab[i].base, "bmp") && (!best || tab[i].issued >= tab[best].issued))
      best = i;
  FILE *f = NULL;
  if (best)
  {
    snprintf(path, sizeof path, "%s.bmp", tab[best].base);
    f = fopen(path, "rb");
  }
  if (f && fread(h, 1, 54, f) == 54 && h[0] == 'B' && h[1] == 'M')
  {
    int dib = h[14] | h[15] << 8 | h[16] << 16 | h[17] << 24, bits = h[28] | h[29] << 8;
    n = h[46] | h[47] << 8 | h[48] << 16 | h[49] << 24;
    if (n == 0 && bits <= 8)
      n = 1 << bits;
    if (n > 256)
      n = 256;
    if (fseek(f, 14 + dib, SEEK_SET) != 0 || fread(palette, 4, n, f) != (size_t)n)
      n = 0;
  }
  if (f)
    fclose(f);
  pthread_mutex_unlock(&mu);
  *psize = n;
  return n > 0 ? palette : NULL;
}
