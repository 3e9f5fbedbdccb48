/*
 * Stand-in of the native report engine (cmll12.dll, and cmls12.dll for storage files and mail)
 * and of the few Windows calls LlCore makes (kernel32, user32, msvcrt). It is no engine: it lets
 * LlCore's jobs run on a machine without Windows. There is no user, no window and no printer here.
 * Dialogs answer as if the user pressed OK and changed nothing; the printer is a spool file.
 * Mono reaches it through the dllmap config the Makefile makes from src/LlCore.cs.
 *
 * Codes: 0 is success. Codes LlCore names: -101 language not available, -998 user abort,
 * -99 definition can't be used (a project filter that does not parse), -18 bad parameter;
 * -996 (progress box cancelled) never comes, as no one cancels here. The stand-in's own codes:
 *   -1 bad handle       -2 wrong state (no print running, or one already running)
 *   -3 unknown name     -4 file missing, unreadable or unwritable (or a read-only storage file)
 *   -5 expression error -6 no more entries     -7 wrong project type   -8 mail without recipient
 * The notification callback is called with message 1 and the page number at each new page.
 *
 * Project file (text, one entry a line): an identifier the layout uses; "filter <expression>";
 * "sortorder <id>" (the sort order chosen); "lines <n>" (table lines a page holds, else 10);
 * "let <name> <expression>" (a user variable); "chart <name>"; and the database structure:
 * "table <id> <display name>", "relation <table> <parent> <id> <display name>",
 * "sortorder <table> <id> <display name>".
 * Expressions: a defined variable (a field too where fields are included), a number or a
 * "string", joined by + (adds numbers, joins strings) and = (compares, giving a boolean).
 *
 * Storage file (text): "storage 1", then for each job "job <project>", and for each page
 * "page <number>", its "option <n> <text>" lines and its "line <text>" lines.
 * Storage, printer and converted text show a page as "Page <number>" and its lines.
 * Files go where a path says; where none is given, to the temp folder (TMPDIR, else /tmp).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>
#include <unistd.h>
#include <sys/stat.h>

#define ERR_HANDLE -1
#define ERR_STATE -2
#define ERR_NAME -3
#define ERR_FILE -4
#define ERR_EXPR -5
#define ERR_END -6
#define ERR_TYPE -7
#define ERR_RECIPIENT -8
#define ERR_PARAM -18
#define ERR_DEFINITION -99
#define ERR_LANGUAGE -101
#define USER_ABORTED -998

/* The enum numbers LlCore's callers pass (src/LlEnums.cs). */
enum { LANG_ENGLISH = 1, LANG_GERMAN = 2 };
enum { VERSION_MAJOR = 1 };
enum { TYPE_TEXT = 1, TYPE_NUMERIC = 2 };
enum { PROJECT_LIST = 1, PROJECT_LABEL = 2 };
enum { MODE_PREVIEW = 1 };
enum { EXPR_NUMBER = 1, EXPR_STRING = 2, EXPR_BOOLEAN = 3 };
enum { OPT_ADDVARSTOFIELDS = 1, OPT_LANGUAGE = 2 };
enum { PRNCONFIG_SAVE = 1, PRNCONFIG_RESTORE = 2 };
enum { STG_PAGENUMBER = 1, STG_PAGECOUNT = 2 };
enum { CHARTROW_DATA = 1 };
enum { CHARTCOUNT_CHARTS = 1, CHARTCOUNT_ROWS = 2 };
enum { PARAM_FORMULA = 1 };
enum { NTFY_PAGE = 1 };

#define MAX_HANDLES 64
#define PATH 1024
#define TEXT 4096
#define STG_API_VERSION 1
#define DEFAULT_PRINTER "Default"

typedef int (*callback_t)(int message, int param);

/* The one keyed list behind every name-to-value table: insertion order, one entry a key. */
typedef struct entry { char *key, *val; int type; intptr_t handle; struct entry *next; } entry;
typedef struct { entry *head; int count; } list;

/* A growing array of lines. */
typedef struct { char **v; int n, cap; } lines;

typedef struct {
	list idents, lets, charts, tables, relations, dbsorts;
	char filter[TEXT], sortorder[256];
	int lines;
} project;

typedef struct {
	int open;
	list vars, fields, chartfields, sums, options, optstrs, prnopts, prnoptstrs, xparams;
	list defparams, prnparams, tables, relations, dbsorts, sortorders, prohibited, exprs, rtf, disabled;
	char exts[3][3][32], temp[PATH], prndir[PATH], master[256], experr[256], boxtext[256];
	int nextexpr, nextrtf, boxpercent;
	callback_t callback;
	/* the running print */
	int printing, aborted, type, mode, page, onpage, matched, rows;
	char file[PATH];
	project p;
	lines out;
} job;

typedef struct { int open, job, err, readonly; char path[PATH]; lines l; } storage;
typedef struct { int open; list options; } mailjob;
typedef struct { int type; double num; char str[TEXT]; } value;

static job jobs[MAX_HANDLES];
static storage stgs[MAX_HANDLES];
static mailjob mails[MAX_HANDLES];
static int metafiles[MAX_HANDLES];
static int debug, maildebug, dlgboxmode, controlword, modules, sentmails;

/* ---- helpers ---- */

static char *newstr(const char *s) { return strdup(s ? s : ""); }

static void put(char *buf, int size, const char *s)
{
	if(buf == NULL || size <= 0)
		return;
	snprintf(buf, size, "%s", s ? s : "");
}

static entry *find(list *l, const char *key)
{
	entry *e;
	for(e = l->head; e; e = e->next)
		if(strcmp(e->key, key) == 0)
			return e;
	return NULL;
}

static entry *set(list *l, const char *key, const char *val, int type, intptr_t handle)
{
	entry *e = find(l, key), **tail;
	if(e == NULL)
	{
		e = calloc(1, sizeof(entry));
		e->key = newstr(key);
		for(tail = &l->head; *tail; tail = &(*tail)->next)
			;
		*tail = e;
		l->count++;
	}
	else
		free(e->val);
	e->val = newstr(val);
	e->type = type;
	e->handle = handle;
	return e;
}

static entry *at(list *l, int index)
{
	entry *e = l->head;
	while(e && index-- > 0)
		e = e->next;
	return e;
}

static void drop(list *l, const char *key)
{
	entry **p, *e;
	for(p = &l->head; (e = *p); p = &e->next)
		if(strcmp(e->key, key) == 0)
		{
			*p = e->next;
			free(e->key);
			free(e->val);
			free(e);
			l->count--;
			return;
		}
}

static void clear(list *l)
{
	while(l->head)
		drop(l, l->head->key);
}

static const char *keyof(int n)
{
	static char k[4][16];
	static int i;
	i = (i + 1) % 4;
	snprintf(k[i], sizeof(k[i]), "%d", n);
	return k[i];
}

static void push(lines *l, const char *s)
{
	if(l->n == l->cap)
	{
		l->cap = l->cap ? l->cap * 2 : 32;
		l->v = realloc(l->v, l->cap * sizeof(char *));
	}
	l->v[l->n++] = newstr(s);
}

static void pushf(lines *l, const char *keyword, const char *text)
{
	char s[TEXT + 32];
	snprintf(s, sizeof(s), "%s %s", keyword, text);
	push(l, s);
}

static void cut(lines *l, int from, int to)
{
	int i;
	for(i = from; i < to; i++)
		free(l->v[i]);
	memmove(l->v + from, l->v + to, (l->n - to) * sizeof(char *));
	l->n -= to - from;
}

static void insert(lines *l, int i, const char *s)
{
	char *t;
	push(l, s);
	t = l->v[l->n - 1];
	memmove(l->v + i + 1, l->v + i, (l->n - 1 - i) * sizeof(char *));
	l->v[i] = t;
}

static void release(lines *l)
{
	cut(l, 0, l->n);
	free(l->v);
	l->v = NULL;
	l->cap = 0;
}

static int load(lines *l, const char *path)
{
	char s[TEXT + 64];
	FILE *f = fopen(path, "r");
	if(f == NULL)
		return ERR_FILE;
	while(fgets(s, sizeof(s), f))
	{
		s[strcspn(s, "\r\n")] = 0;
		push(l, s);
	}
	fclose(f);
	return 0;
}

static int save(lines *l, const char *path)
{
	int i;
	FILE *f = fopen(path, "w");
	if(f == NULL)
		return ERR_FILE;
	for(i = 0; i < l->n; i++)
		fprintf(f, "%s\n", l->v[i]);
	fclose(f);
	return 0;
}

static int starts(const char *s, const char *keyword)
{
	size_t n = strlen(keyword);
	return strncmp(s, keyword, n) == 0 && (s[n] == ' ' || s[n] == 0);
}

static const char *rest(const char *s)
{
	s += strcspn(s, " ");
	return *s ? s + 1 : s;
}

static const char *tempdir(void)
{
	const char *t = getenv("TMPDIR");
	return t && *t ? t : "/tmp";
}

static const char *base(const char *path)
{
	const char *b = strrchr(path, '/');
	return b ? b + 1 : path;
}

/* The project's path with its extension replaced, in dir when one is given. */
static void sibling(char *out, const char *project, const char *ext, const char *dir)
{
	char *dot;
	if(dir && *dir)
		snprintf(out, PATH, "%s/%s", dir, base(project));
	else
		snprintf(out, PATH, "%s", project);
	dot = strrchr(out, '.');
	if(dot && dot > strrchr(out, '/'))
		*dot = 0;
	strncat(out, ".", PATH - strlen(out) - 1);
	strncat(out, ext, PATH - strlen(out) - 1);
}

static int copyfile(const char *from, const char *to)
{
	lines l = {0};
	int rc = load(&l, from);
	if(rc == 0)
		rc = save(&l, to);
	release(&l);
	return rc;
}

static job *getjob(int h)
{
	return h >= 1 && h < MAX_HANDLES && jobs[h].open ? &jobs[h] : NULL;
}

#define JOB(h) job *j = getjob(h); if(j == NULL) return ERR_HANDLE
#define PRINTJOB(h) JOB(h); if(!j->printing) return ERR_STATE

/* ---- expressions ---- */

static int term(job *j, const char **p, int fields, value *v)
{
	const char *s = *p;
	char name[256];
	size_t n;
	entry *e;
	while(*s == ' ')
		s++;
	if(*s == '"')
	{
		n = strcspn(s + 1, "\"");
		if(s[1 + n] != '"')
			return snprintf(j->experr, sizeof(j->experr), "unterminated string"), ERR_EXPR;
		v->type = EXPR_STRING;
		snprintf(v->str, sizeof(v->str), "%.*s", (int)n, s + 1);
		*p = s + n + 2;
		return 0;
	}
	if((*s >= '0' && *s <= '9') || (*s == '-' && s[1] >= '0' && s[1] <= '9'))
	{
		v->type = EXPR_NUMBER;
		v->num = strtod(s, (char **)p);
		return 0;
	}
	n = strspn(s, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_.");
	if(n == 0 || n >= sizeof(name))
		return snprintf(j->experr, sizeof(j->experr), "syntax error at '%s'", s), ERR_EXPR;
	snprintf(name, sizeof(name), "%.*s", (int)n, s);
	e = find(&j->vars, name);
	if(e == NULL && fields)
		e = find(&j->fields, name);
	if(e == NULL)
		return snprintf(j->experr, sizeof(j->experr), "unknown identifier '%s'", name), ERR_EXPR;
	v->type = e->type == TYPE_NUMERIC ? EXPR_NUMBER : EXPR_STRING;
	v->num = atof(e->val);
	snprintf(v->str, sizeof(v->str), "%s", e->val);
	*p = s + n;
	return 0;
}

static int sum(job *j, const char **p, int fields, value *v)
{
	value r;
	int rc = term(j, p, fields, v);
	while(rc == 0)
	{
		while(**p == ' ')
			(*p)++;
		if(**p != '+')
			return 0;
		(*p)++;
		if((rc = term(j, p, fields, &r)) != 0)
			return rc;
		if(v->type != r.type || v->type == EXPR_BOOLEAN)
			return snprintf(j->experr, sizeof(j->experr), "type mismatch at '+'"), ERR_EXPR;
		if(v->type == EXPR_NUMBER)
			v->num += r.num;
		else
			strncat(v->str, r.str, sizeof(v->str) - strlen(v->str) - 1);
	}
	return rc;
}

/* Evaluates text against the job's current data; the result is also left as text in v->str. */
static int eval(job *j, const char *text, int fields, value *v)
{
	value r;
	const char *p = text;
	int rc = sum(j, &p, fields, v);
	if(rc == 0 && *p == '=')
	{
		p++;
		if((rc = sum(j, &p, fields, &r)) != 0)
			return rc;
		if(v->type != r.type)
			return snprintf(j->experr, sizeof(j->experr), "type mismatch at '='"), ERR_EXPR;
		v->num = v->type == EXPR_NUMBER ? v->num == r.num : strcmp(v->str, r.str) == 0;
		v->type = EXPR_BOOLEAN;
	}
	if(rc == 0 && *p)
		return snprintf(j->experr, sizeof(j->experr), "syntax error at '%s'", p), ERR_EXPR;
	if(rc == 0 && v->type == EXPR_NUMBER)
		snprintf(v->str, sizeof(v->str), "%.15g", v->num);
	else if(rc == 0 && v->type == EXPR_BOOLEAN)
		snprintf(v->str, sizeof(v->str), "%s", v->num ? "True" : "False");
	return rc;
}

/* ---- projects ---- */

static void unload(project *p)
{
	clear(&p->idents);
	clear(&p->lets);
	clear(&p->charts);
	clear(&p->tables);
	clear(&p->relations);
	clear(&p->dbsorts);
	memset(p, 0, sizeof(*p));
}

/* Keeps a project line's text after its first ids under those ids, joined by spaces. */
static void split(list *l, const char *r, int ids)
{
	char key[TEXT];
	const char *d = r;
	while(ids-- > 0)
		d = rest(d);
	snprintf(key, sizeof(key), "%.*s", (int)(d > r && d[-1] == ' ' ? d - r - 1 : d - r), r);
	set(l, key, d, 0, 0);
}

static int loadproject(project *p, const char *path)
{
	lines l = {0};
	int i, rc = load(&l, path);
	unload(p);
	p->lines = 10;
	for(i = 0; rc == 0 && i < l.n; i++)
	{
		const char *s = l.v[i], *r = rest(s);
		if(*s == 0)
			continue;
		if(starts(s, "filter"))
			snprintf(p->filter, sizeof(p->filter), "%s", r);
		else if(starts(s, "lines"))
			p->lines = atoi(r);
		else if(starts(s, "let"))
			split(&p->lets, r, 1);
		else if(starts(s, "chart"))
			set(&p->charts, r, "", 0, 0);
		else if(starts(s, "table"))
			split(&p->tables, r, 1);
		else if(starts(s, "relation"))
			split(&p->relations, r, 3);
		else if(starts(s, "sortorder") && strchr(r, ' '))
			split(&p->dbsorts, r, 2);
		else if(starts(s, "sortorder"))
			snprintf(p->sortorder, sizeof(p->sortorder), "%s", r);
		else
			set(&p->idents, s, "", 0, 0);
	}
	release(&l);
	return rc;
}

static int used(project *p, const char *name)
{
	entry *e;
	size_t n = strlen(name);
	if(n > 0 && name[n - 1] == '*')
	{
		for(e = p->idents.head; e; e = e->next)
			if(strncmp(e->key, name, n - 1) == 0)
				return 1;
		return 0;
	}
	return find(&p->idents, name) != NULL;
}

/* The first word of a key made of ids. */
static int firstis(const char *key, const char *id)
{
	size_t n = strlen(id);
	return strncmp(key, id, n) == 0 && key[n] == ' ';
}

static int isroot(project *p, const char *table)
{
	entry *e;
	for(e = p->relations.head; e; e = e->next)
		if(firstis(e->key, table))
			return 0;
	return 1;
}

static const char *currenttable(job *j)
{
	entry *e;
	if(*j->master)
		return j->master;
	for(e = j->p.tables.head; e; e = e->next)
		if(isroot(&j->p, e->key))
			return e->key;
	return "";
}

/* ---- printing ---- */

static void printerfile(job *j, char *out, const char *project, int type)
{
	sibling(out, project, *j->exts[type][1] ? j->exts[type][1] : "prn", j->prndir);
}

/* The printer the project's printer file names for all pages, else the default printer. */
static void printername(job *j, char *out)
{
	char path[PATH];
	lines l = {0};
	int i;
	printerfile(j, path, j->file, j->type);
	snprintf(out, 256, "%s", DEFAULT_PRINTER);
	if(load(&l, path) == 0)
		for(i = 0; i < l.n; i++)
			if(starts(l.v[i], "0"))
				snprintf(out, 256, "%s", rest(l.v[i]));
	release(&l);
}

static void spoolpath(char *out, const char *printer)
{
	snprintf(out, PATH, "%s/%s.spool", tempdir(), printer);
}

/* Writes the pages in lines from..to as text. */
static void render(FILE *f, lines *l, int from, int to)
{
	int i;
	for(i = from; i < to; i++)
		if(starts(l->v[i], "page"))
			fprintf(f, "Page %s\n", rest(l->v[i]));
		else if(starts(l->v[i], "line"))
			fprintf(f, "%s\n", rest(l->v[i]));
}

static int spool(const char *printer, lines *l, int from, int to, int copies)
{
	char path[PATH];
	FILE *f;
	spoolpath(path, *printer ? printer : DEFAULT_PRINTER);
	if((f = fopen(path, "w")) == NULL)
		return ERR_FILE;
	do
		render(f, l, from, to);
	while(--copies > 0);
	fclose(f);
	return 0;
}

static int newpage(job *j)
{
	entry *e, *v;
	char s[TEXT + 256];
	for(e = j->p.idents.head; e; e = e->next)
		if(!find(&j->vars, e->key) && !find(&j->fields, e->key) && !find(&j->chartfields, e->key))
			return ERR_NAME;
	j->page++;
	j->onpage = 0;
	pushf(&j->out, "page", keyof(j->page));
	for(e = j->p.idents.head; e; e = e->next)
		if((v = find(&j->vars, e->key)))
		{
			snprintf(s, sizeof(s), "%s: %s", v->key, v->val);
			pushf(&j->out, "line", s);
		}
	if(j->callback)
		j->callback(NTFY_PAGE, j->page);
	return 0;
}

static int filtered(job *j, int *matches)
{
	value v;
	int rc = 0;
	*matches = 1;
	if(*j->p.filter && (rc = eval(j, j->p.filter, 1, &v)) == 0)
		*matches = v.type == EXPR_BOOLEAN && v.num;
	return rc;
}

static int start(int h, int type, const char *file, int mode)
{
	value v;
	JOB(h);
	if(j->printing)
		return ERR_STATE;
	if(type != PROJECT_LIST && type != PROJECT_LABEL)
		return ERR_PARAM;
	if(loadproject(&j->p, file) != 0)
		return ERR_FILE;
	if(*j->p.filter && eval(j, j->p.filter, 1, &v) != 0)
		return ERR_DEFINITION;
	snprintf(j->file, sizeof(j->file), "%s", file);
	j->printing = 1;
	j->type = type;
	j->mode = mode;
	j->aborted = j->page = j->onpage = j->matched = j->rows = 0;
	release(&j->out);
	clear(&j->disabled);
	clear(&j->prnparams);
	return 0;
}

/* ---- Windows calls ---- */

int LoadLibrary(const char *name)
{
	return access(name, F_OK) == 0 ? ++modules : 0;
}

int GetActiveWindow(void)
{
	return 0;
}

int controlfp(int value, int mask)
{
	controlword = (controlword & ~mask) | (value & mask);
	return controlword;
}

/* ---- jobs ---- */

static int language(int lang)
{
	return lang == LANG_ENGLISH || lang == LANG_GERMAN;
}

int LlJobOpen(int lang)
{
	int h;
	if(!language(lang))
		return ERR_LANGUAGE;
	for(h = 1; h < MAX_HANDLES && jobs[h].open; h++)
		;
	if(h == MAX_HANDLES)
		return ERR_HANDLE;
	memset(&jobs[h], 0, sizeof(job));
	jobs[h].open = 1;
	set(&jobs[h].options, keyof(OPT_LANGUAGE), keyof(lang), 0, 0);
	return h;
}

int LlJobOpenLCID(int lcid)
{
	return LlJobOpen(lcid == 1033 ? LANG_ENGLISH : lcid == 1031 ? LANG_GERMAN : 0);
}

void LlJobClose(int h)
{
	list *l;
	job *j = getjob(h);
	if(j == NULL)
		return;
	/* the job's lists stand side by side, from vars to disabled */
	for(l = &j->vars; l <= &j->disabled; l++)
		clear(l);
	unload(&j->p);
	release(&j->out);
	memset(j, 0, sizeof(job));
}

void LlSetDebug(int on) { debug = on; }

int LlGetVersion(int cmd) { return cmd == VERSION_MAJOR ? 12 : ERR_PARAM; }

void LlDebugOutputA(int indent, const char *text)
{
	if(debug)
		fprintf(stderr, "%*s%s\n", indent > 0 ? indent : 0, "", text);
}

int LsSetDebug(int on)
{
	maildebug = on;
	return 0;
}

int LlSetNotificationCallback(int h, callback_t callback)
{
	JOB(h);
	j->callback = callback;
	return 0;
}

/* ---- data ---- */

/* The data lists: 0 variables, 1 fields, 2 chart fields, 3 sum variables. */
static list *data(job *j, int which)
{
	return which == 0 ? &j->vars : which == 1 ? &j->fields : which == 2 ? &j->chartfields : &j->sums;
}

static int define(int h, int which, const char *name, const char *contents, int type, intptr_t handle)
{
	JOB(h);
	if(name == NULL || *name == 0)
		return ERR_PARAM;
	set(data(j, which), name, contents, type, handle);
	return 0;
}

static int handletext(int h, int which, const char *name, intptr_t handle, int type)
{
	return define(h, which, name, keyof((int)handle), type, handle);
}

int LlDefineVariableA(int h, const char *n, const char *c) { return define(h, 0, n, c, TYPE_TEXT, 0); }
int LlDefineVariableExtA(int h, const char *n, const char *c, int t, int p) { return define(h, 0, n, c, t, 0); }
int LlDefineVariableExtHandleA(int h, const char *n, intptr_t c, int t, int p) { return handletext(h, 0, n, c, t); }
int LlDefineFieldA(int h, const char *n, const char *c) { return define(h, 1, n, c, TYPE_TEXT, 0); }
int LlDefineFieldExtA(int h, const char *n, const char *c, int t, int p) { return define(h, 1, n, c, t, 0); }
int LlDefineFieldExtHandleA(int h, const char *n, intptr_t c, int t, int p) { return handletext(h, 1, n, c, t); }
int LlDefineChartFieldExtA(int h, const char *n, const char *c, int t, int p) { return define(h, 2, n, c, t, 0); }
int LlDefineSumVariableA(int h, const char *n, const char *c) { return define(h, 3, n, c, TYPE_NUMERIC, 0); }

void LlDefineVariableStart(int h) { job *j = getjob(h); if(j) clear(&j->vars); }
void LlDefineFieldStart(int h) { job *j = getjob(h); if(j) clear(&j->fields); }
void LlDefineChartFieldStart(int h) { job *j = getjob(h); if(j) clear(&j->chartfields); }

int LlDefineSortOrderStart(int h)
{
	JOB(h);
	clear(&j->sortorders);
	return 0;
}

int LlDefineSortOrderA(int h, const char *id, const char *text)
{
	JOB(h);
	set(&j->sortorders, id, text, 0, 0);
	return 0;
}

static int contents(int h, int which, const char *name, char *buf, int size)
{
	entry *e;
	JOB(h);
	e = find(data(j, which), name);
	if(e == NULL)
		return ERR_NAME;
	put(buf, size, e->val);
	return 0;
}

int LlGetVariableContentsA(int h, const char *n, char *b, int s) { return contents(h, 0, n, b, s); }
int LlGetFieldContentsA(int h, const char *n, char *b, int s) { return contents(h, 1, n, b, s); }
int LlGetChartFieldContentsA(int h, const char *n, char *b, int s) { return contents(h, 2, n, b, s); }
int LlGetSumVariableContentsA(int h, const char *n, char *b, int s) { return contents(h, 3, n, b, s); }

static int typeofname(int h, int which, const char *name)
{
	entry *e;
	JOB(h);
	e = find(data(j, which), name);
	return e ? e->type : ERR_NAME;
}

int LlGetVariableTypeA(int h, const char *name) { return typeofname(h, 0, name); }
int LlGetFieldTypeA(int h, const char *name) { return typeofname(h, 1, name); }

int LlGetUserVariableContentsA(int h, const char *name, char *buf, int size)
{
	entry *e;
	value v;
	int rc;
	PRINTJOB(h);
	if((e = find(&j->p.lets, name)) == NULL)
		return ERR_NAME;
	if((rc = eval(j, e->val, 1, &v)) == 0)
		put(buf, size, v.str);
	return rc;
}

/* Enumeration positions: the data list + 1 (1 variables, 2 fields, 3 chart fields) above 16
   bits, the entry's index + 1 below. */
static int nextpos(job *j, int kind, int index, int flags)
{
	entry *e = at(data(j, kind - 1), index);
	for(; e; e = e->next, index++)
		if(flags == 0 || e->type == flags)
			return (kind << 16) | (index + 1);
	return ERR_END;
}

int LlEnumGetFirstVar(int h, int flags) { JOB(h); return nextpos(j, 1, 0, flags); }
int LlEnumGetFirstField(int h, int flags) { JOB(h); return nextpos(j, 2, 0, flags); }
int LlEnumGetFirstChartField(int h, int flags) { JOB(h); return nextpos(j, 3, 0, flags); }

int LlEnumGetNextEntry(int h, int pos, int flags)
{
	JOB(h);
	if(pos <= 0 || (pos >> 16) < 1 || (pos >> 16) > 3)
		return ERR_PARAM;
	return nextpos(j, pos >> 16, pos & 0xFFFF, flags);
}

int LlEnumGetEntryA(int h, int pos, char *name, int nsize, char *cont, int csize, int *handle, int *type)
{
	entry *e;
	int kind = pos >> 16;
	JOB(h);
	if(pos <= 0 || kind < 1 || kind > 3)
		return ERR_PARAM;
	e = at(data(j, kind - 1), (pos & 0xFFFF) - 1);
	if(e == NULL)
		return ERR_PARAM;
	put(name, nsize, e->key);
	put(cont, csize, e->val);
	*handle = (int)e->handle;
	*type = e->type;
	return 0;
}

/* ---- design ---- */

int LlDefineLayoutA(int h, intptr_t wnd, const char *title, int type, const char *file)
{
	lines l = {0};
	entry *e;
	char s[TEXT + 256];
	int i, rc = 0;
	JOB(h);
	if(access(file, F_OK) == 0)
		return 0;
	for(i = 0; i < 3; i++)
		for(e = data(j, i)->head; e; e = e->next)
			push(&l, e->key);
	if(j->sortorders.head)
		pushf(&l, "sortorder", j->sortorders.head->key);
	for(e = j->tables.head; e; e = e->next)
	{
		snprintf(s, sizeof(s), "table %s %s", e->key, e->val);
		push(&l, s);
	}
	for(e = j->relations.head; e; e = e->next)
	{
		snprintf(s, sizeof(s), "relation %s %s", e->key, e->val);
		push(&l, s);
	}
	for(e = j->dbsorts.head; e; e = e->next)
	{
		snprintf(s, sizeof(s), "sortorder %s %s", e->key, e->val);
		push(&l, s);
	}
	rc = save(&l, file);
	release(&l);
	return rc;
}

static int prohibit(int h, const char *kind, const char *what)
{
	char key[TEXT];
	JOB(h);
	snprintf(key, sizeof(key), "%s %s", kind, what);
	set(&j->prohibited, key, "", 0, 0);
	return 0;
}

int LlDesignerProhibitAction(int h, int id) { return prohibit(h, "action", keyof(id)); }
int LlDesignerProhibitFunctionA(int h, const char *name) { return prohibit(h, "function", name); }
int LlDesignerProhibitEditingObjectA(int h, const char *name) { return prohibit(h, "object", name); }
int LlViewerProhibitAction(int h, int id) { return prohibit(h, "viewer", keyof(id)); }

int LlSetFileExtensionsA(int h, int type, const char *project, const char *printer, const char *sketch)
{
	JOB(h);
	if(type != PROJECT_LIST && type != PROJECT_LABEL)
		return ERR_PARAM;
	snprintf(j->exts[type][0], 32, "%s", project);
	snprintf(j->exts[type][1], 32, "%s", printer);
	snprintf(j->exts[type][2], 32, "%s", sketch);
	return 0;
}

int LlCreateSketchA(int h, int type, const char *file)
{
	char path[PATH];
	lines l = {0};
	JOB(h);
	if(type != PROJECT_LIST && type != PROJECT_LABEL)
		return ERR_PARAM;
	if(access(file, F_OK) != 0)
		return ERR_FILE;
	sibling(path, file, *j->exts[type][2] ? j->exts[type][2] : "skt", NULL);
	return save(&l, path);
}

int LlSelectFileDlgTitleExA(int h, intptr_t wnd, const char *title, int type, char *buf, int size, int reserved)
{
	JOB(h);
	return buf == NULL || *buf == 0 ? USER_ABORTED : 0;
}

void LlSetDlgboxMode(int mode) { dlgboxmode = mode; }
int LlGetDlgboxMode(void) { return dlgboxmode; }

int LlAddCtlSupportA(intptr_t wnd, int flags, const char *ini) { return 0; }

/* The formula dialog offers the variables, and the fields while AddVarsToFields is 1. */
int LlDlgEditLineExA(int h, intptr_t wnd, char *buf, int size, int types, const char *title, int table, int reserved)
{
	value v;
	entry *e;
	JOB(h);
	if(buf == NULL || *buf == 0)
		return 0;
	e = find(&j->options, keyof(OPT_ADDVARSTOFIELDS));
	return eval(j, buf, e && atoi(e->val) == 1, &v);
}

/* ---- print ---- */

int LlPrintStartA(int h, int type, const char *file, int mode, int dummy)
{
	return start(h, type, file, mode);
}

int LlPrintWithBoxStartA(int h, int type, const char *file, int mode, int box, intptr_t wnd, const char *title)
{
	return start(h, type, file, mode);
}

int LlPrint(int h)
{
	PRINTJOB(h);
	return j->aborted ? USER_ABORTED : newpage(j);
}

int LlPrintFields(int h)
{
	entry *e, *f;
	char s[TEXT];
	int rc;
	PRINTJOB(h);
	if(j->aborted)
		return USER_ABORTED;
	if((rc = filtered(j, &j->matched)) != 0 || !j->matched)
		return rc;
	if((j->page == 0 || j->onpage >= j->p.lines) && (rc = newpage(j)) != 0)
		return rc;
	*s = 0;
	for(e = j->p.idents.head; e; e = e->next)
		if((f = find(&j->fields, e->key)))
		{
			if(*s)
				strncat(s, "\t", sizeof(s) - strlen(s) - 1);
			strncat(s, f->val, sizeof(s) - strlen(s) - 1);
		}
	pushf(&j->out, "line", s);
	j->onpage++;
	return 0;
}

int LlPrintFieldsEnd(int h)
{
	PRINTJOB(h);
	return j->aborted ? USER_ABORTED : 0;
}

int LlPrintAbort(int h)
{
	PRINTJOB(h);
	j->aborted = 1;
	return 0;
}

/* The preview storage file of a project: in path, else in the preview temp path. */
static void previewpath(job *j, char *out, const char *file, const char *path)
{
	snprintf(out, PATH, "%s/%s.ll", path && *path ? path : *j->temp ? j->temp : tempdir(), base(file));
}

/* Writes the pages: to the preview storage file, or to the printer. */
int LlPrintEnd(int h, int pages)
{
	char path[PATH], printer[256];
	lines l = {0};
	int i, rc = 0;
	PRINTJOB(h);
	j->printing = 0;
	if(j->aborted)
		return 0;
	if(j->mode == MODE_PREVIEW)
	{
		push(&l, "storage 1");
		pushf(&l, "job", base(j->file));
		for(i = 0; i < j->out.n; i++)
			push(&l, j->out.v[i]);
		previewpath(j, path, j->file, NULL);
		rc = save(&l, path);
		release(&l);
		return rc;
	}
	printername(j, printer);
	return spool(printer, &j->out, 0, j->out.n, 1);
}

int LlPrintGetCurrentPage(int h) { PRINTJOB(h); return j->page; }
int LlPrintGetItemsPerPage(int h) { PRINTJOB(h); return j->p.lines; }
int LlPrintGetItemsPerTable(int h) { PRINTJOB(h); return j->p.lines; }
int LlPrintGetRemainingItemsPerTableA(int h, const char *field) { PRINTJOB(h); return j->p.lines - j->onpage; }
int LlPrintGetRemainingSpacePerTableA(int h, const char *field, int dimension) { PRINTJOB(h); return j->p.lines - j->onpage; }

int LlPrintCheckLineFit(int h)
{
	job *j = getjob(h);
	return j && j->printing && j->onpage < j->p.lines;
}

int LlPrintSetBoxTextA(int h, const char *text, int percent)
{
	PRINTJOB(h);
	snprintf(j->boxtext, sizeof(j->boxtext), "%s", text);
	j->boxpercent = percent;
	return 0;
}

int LlPrintUpdateBox(int h) { PRINTJOB(h); return 0; }
int LlPrintOptionsDialogA(int h, intptr_t wnd, const char *text) { PRINTJOB(h); return 0; }
int LlPrintOptionsDialogTitleA(int h, intptr_t wnd, const char *title, const char *text) { PRINTJOB(h); return 0; }

int LlPrintSelectOffsetEx(int h, intptr_t wnd)
{
	PRINTJOB(h);
	return j->type == PROJECT_LABEL ? 0 : ERR_TYPE;
}

int LlPrintGetPrinterInfoA(int h, char *name, int nsize, char *port, int psize)
{
	char printer[256], path[PATH];
	PRINTJOB(h);
	printername(j, printer);
	spoolpath(path, printer);
	put(name, nsize, printer);
	put(port, psize, path);
	return 0;
}

/* An empty name stands for every chart object. */
int LlPrintEnableObjectA(int h, const char *name, int enable)
{
	entry *e;
	PRINTJOB(h);
	if(*name && !find(&j->p.charts, name))
		return ERR_NAME;
	for(e = j->p.charts.head; e; e = e->next)
		if(*name == 0 || strcmp(e->key, name) == 0)
		{
			if(enable)
				drop(&j->disabled, e->key);
			else
				set(&j->disabled, e->key, "", 0, 0);
		}
	return 0;
}

int LlPrintResetObjectStates(int h)
{
	PRINTJOB(h);
	clear(&j->disabled);
	return 0;
}

/* The project prints again from its first page; the pages printed so far stay. */
int LlPrintResetProjectState(int h)
{
	PRINTJOB(h);
	j->page = j->onpage = 0;
	return 0;
}

int LlPrintGetFilterExpressionA(int h, char *buf, int size)
{
	PRINTJOB(h);
	put(buf, size, j->p.filter);
	return 0;
}

int LlPrintWillMatchFilter(int h)
{
	int matches, rc;
	PRINTJOB(h);
	rc = filtered(j, &matches);
	return rc ? rc : matches;
}

int LlPrintDidMatchFilter(int h) { PRINTJOB(h); return j->matched; }

int LlPrintGetSortOrderA(int h, char *buf, int size)
{
	PRINTJOB(h);
	put(buf, size, j->p.sortorder);
	return 0;
}

/* Columns are the fields the project uses, counted from 0; answers the number of columns. */
int LlPrintGetColumnInfoA(int h, const char *object, int col, int *column)
{
	entry *e, *f = NULL;
	int n = 0;
	PRINTJOB(h);
	for(e = j->p.idents.head; e; e = e->next)
		if(find(&j->fields, e->key) && n++ == col)
			f = find(&j->fields, e->key);
	if(f == NULL)
		return ERR_PARAM;
	column[0] = f->type;
	column[1] = (int)strlen(f->val);
	return n;
}

int LlPrintDeclareChartRow(int h, int flags)
{
	PRINTJOB(h);
	if(flags != CHARTROW_DATA)
		return ERR_PARAM;
	j->rows++;
	return 0;
}

int LlPrintGetChartObjectCount(int h, int type)
{
	PRINTJOB(h);
	if(type == CHARTCOUNT_CHARTS)
		return j->p.charts.count - j->disabled.count;
	return type == CHARTCOUNT_ROWS ? j->rows : ERR_PARAM;
}

int LlPrintIsVariableUsedA(int h, const char *name) { PRINTJOB(h); return used(&j->p, name); }
int LlPrintIsFieldUsedA(int h, const char *name) { PRINTJOB(h); return used(&j->p, name); }
int LlPrintIsChartFieldUsedA(int h, const char *name) { PRINTJOB(h); return used(&j->p, name); }

int LlGetUsedIdentifiersA(int h, const char *file, char *buf, int size)
{
	project p = {{0}};
	entry *e;
	char s[TEXT * 8] = "";
	JOB(h);
	if(loadproject(&p, file) != 0)
		return ERR_FILE;
	for(e = p.idents.head; e; e = e->next)
	{
		strncat(s, e->key, sizeof(s) - strlen(s) - 1);
		strncat(s, ";", sizeof(s) - strlen(s) - 1);
	}
	unload(&p);
	put(buf, size, s);
	return 0;
}

/* ---- preview ---- */

int LlPreviewSetTempPathA(int h, const char *path)
{
	JOB(h);
	snprintf(j->temp, sizeof(j->temp), "%s", path ? path : "");
	return 0;
}

int LlPreviewDisplayA(int h, const char *file, const char *path, intptr_t wnd)
{
	char p[PATH];
	JOB(h);
	previewpath(j, p, file, path);
	return access(p, R_OK) == 0 ? 0 : ERR_FILE;
}

int LlPreviewDisplayExA(int h, const char *file, const char *path, intptr_t wnd, int options, int poptions)
{
	return LlPreviewDisplayA(h, file, path, wnd);
}

int LlPreviewDeleteFilesA(int h, const char *file, const char *path)
{
	char p[PATH];
	JOB(h);
	previewpath(j, p, file, path);
	remove(p);
	return 0;
}

/* ---- expressions ---- */

int LlExprParseA(int h, const char *text, int fields)
{
	value v;
	JOB(h);
	*j->experr = 0;
	if(eval(j, text, fields, &v) != 0)
		return 0;
	set(&j->exprs, keyof(++j->nextexpr), text, fields, 0);
	return j->nextexpr;
}

static int evalexpr(int h, int expr, value *v)
{
	entry *e;
	JOB(h);
	if((e = find(&j->exprs, keyof(expr))) == NULL)
		return ERR_HANDLE;
	return eval(j, e->val, e->type, v);
}

int LlExprType(int h, int expr)
{
	value v;
	int rc = evalexpr(h, expr, &v);
	return rc ? rc : v.type;
}

int LlExprEvaluateA(int h, int expr, char *buf, int size)
{
	value v;
	int rc = evalexpr(h, expr, &v);
	if(rc == 0)
		put(buf, size, v.str);
	return rc;
}

void LlExprErrorA(int h, char *buf, int size)
{
	job *j = getjob(h);
	put(buf, size, j ? j->experr : "");
}

void LlExprFree(int h, int expr)
{
	job *j = getjob(h);
	if(j)
		drop(&j->exprs, keyof(expr));
}

/* ---- options ---- */

static int setstr(int h, int print, int option, const char *value)
{
	JOB(h);
	set(print ? &j->prnoptstrs : &j->optstrs, keyof(option), value, 0, 0);
	return 0;
}

static int getstr(int h, int print, int option, char *buf, int size)
{
	entry *e;
	JOB(h);
	e = find(print ? &j->prnoptstrs : &j->optstrs, keyof(option));
	put(buf, size, e ? e->val : "");
	return 0;
}

int LlSetOptionStringA(int h, int option, const char *value) { return setstr(h, 0, option, value); }
int LlGetOptionStringA(int h, int option, char *buf, int size) { return getstr(h, 0, option, buf, size); }
int LlPrintSetOptionStringA(int h, int option, const char *value) { return setstr(h, 1, option, value); }
int LlPrintGetOptionStringA(int h, int option, char *buf, int size) { return getstr(h, 1, option, buf, size); }

static int setint(int h, int print, int option, int value)
{
	JOB(h);
	set(print ? &j->prnopts : &j->options, keyof(option), keyof(value), 0, 0);
	return 0;
}

static int getint(int h, int print, int option)
{
	entry *e;
	JOB(h);
	e = find(print ? &j->prnopts : &j->options, keyof(option));
	return e ? atoi(e->val) : 0;
}

int LlSetOption(int h, int option, int value) { return setint(h, 0, option, value); }
int LlGetOption(int h, int option) { return getint(h, 0, option); }
int LlPrintSetOption(int h, int option, int value) { return setint(h, 1, option, value); }
int LlPrintGetOption(int h, int option) { return getint(h, 1, option); }

/* ---- printer configuration ---- */

/* UTF-16 text (as the Unicode entry point takes it) to UTF-8. */
static void narrow(char *out, size_t size, const uint16_t *w)
{
	char *end = out + size - 4;
	for(; w && *w && out < end; w++)
		if(*w < 0x80)
			*out++ = (char)*w;
		else if(*w < 0x800)
			*out++ = (char)(0xC0 | (*w >> 6)), *out++ = (char)(0x80 | (*w & 0x3F));
		else
			*out++ = (char)(0xE0 | (*w >> 12)), *out++ = (char)(0x80 | ((*w >> 6) & 0x3F)), *out++ = (char)(0x80 | (*w & 0x3F));
	*out = 0;
}

/* The printer file holds one "<index> <printer>" line a printer index. The DEVMODE pointer
   is never read. */
int LlSetPrinterInPrinterFileW(int h, int type, const uint16_t *project, int index, const uint16_t *printer, int devmode)
{
	char file[PATH], name[256], path[PATH], s[300];
	lines l = {0};
	int i, rc;
	JOB(h);
	narrow(file, sizeof(file), project);
	narrow(name, sizeof(name), printer);
	if(*name == 0 || index < 0 || type < PROJECT_LIST || type > PROJECT_LABEL)
		return ERR_PARAM;
	printerfile(j, path, file, type);
	load(&l, path);
	for(i = l.n - 1; i >= 0; i--)
		if(starts(l.v[i], keyof(index)))
			cut(&l, i, i + 1);
	snprintf(s, sizeof(s), "%d %s", index, name);
	push(&l, s);
	rc = save(&l, path);
	release(&l);
	return rc;
}

int LlSetPrinterToDefaultA(int h, int type, const char *project)
{
	char path[PATH];
	lines l = {0};
	int rc;
	JOB(h);
	if(type != PROJECT_LIST && type != PROJECT_LABEL)
		return ERR_PARAM;
	printerfile(j, path, project, type);
	pushf(&l, "0", DEFAULT_PRINTER);
	rc = save(&l, path);
	release(&l);
	return rc;
}

int LlPrinterSetupA(int h, intptr_t wnd, int type, const char *project)
{
	JOB(h);
	return type == PROJECT_LIST || type == PROJECT_LABEL ? 0 : ERR_PARAM;
}

int LlSetPrinterDefaultsDirA(int h, const char *dir)
{
	JOB(h);
	snprintf(j->prndir, sizeof(j->prndir), "%s", dir ? dir : "");
	return 0;
}

int LlPrintCopyPrinterConfigurationA(int h, const char *file, int function)
{
	char path[PATH];
	PRINTJOB(h);
	printerfile(j, path, j->file, j->type);
	if(function == PRNCONFIG_SAVE)
		return copyfile(path, file);
	return function == PRNCONFIG_RESTORE ? copyfile(file, path) : ERR_PARAM;
}

/* ---- project and extension parameters ---- */

int LlSetDefaultProjectParameterA(int h, const char *name, const char *value, int flags)
{
	JOB(h);
	set(&j->defparams, name, value, flags, 0);
	return 0;
}

int LlGetDefaultProjectParameterA(int h, const char *name, char *buf, int size, int *flags)
{
	entry *e;
	JOB(h);
	if((e = find(&j->defparams, name)) == NULL)
		return ERR_NAME;
	put(buf, size, e->val);
	*flags = e->type;
	return 0;
}

int LlPrintSetProjectParameterA(int h, const char *name, const char *value, int flags)
{
	PRINTJOB(h);
	set(&j->prnparams, name, value, flags, 0);
	return 0;
}

/* The print's own value wins over the default; a formula is evaluated when asked to. */
int LlPrintGetProjectParameterA(int h, const char *name, int evaluated, char *buf, int size, int pflags)
{
	entry *e;
	value v;
	int rc;
	PRINTJOB(h);
	if((e = find(&j->prnparams, name)) == NULL && (e = find(&j->defparams, name)) == NULL)
		return ERR_NAME;
	if(!evaluated || !(e->type & PARAM_FORMULA))
	{
		put(buf, size, e->val);
		return 0;
	}
	if((rc = eval(j, e->val, 1, &v)) == 0)
		put(buf, size, v.str);
	return rc;
}

int LlXSetParameterA(int h, int type, const char *ext, const char *key, const char *value)
{
	char k[TEXT];
	JOB(h);
	snprintf(k, sizeof(k), "%d/%s/%s", type, ext, key);
	set(&j->xparams, k, value, 0, 0);
	return 0;
}

int LlXGetParameterA(int h, int type, const char *ext, const char *key, char *buf, int size)
{
	char k[TEXT];
	entry *e;
	JOB(h);
	snprintf(k, sizeof(k), "%d/%s/%s", type, ext, key);
	if((e = find(&j->xparams, k)) == NULL)
		return ERR_NAME;
	put(buf, size, e->val);
	return 0;
}

/* ---- database structure ---- */

int LlDbAddTableA(int h, const char *table, const char *display)
{
	JOB(h);
	if(table == NULL || *table == 0)
		return ERR_PARAM;
	set(&j->tables, table, display, 0, 0);
	return 0;
}

static int addids(list *l, const char *a, const char *b, const char *c, const char *display)
{
	char key[TEXT];
	if(!a || !*a || !b || !*b || (c && !*c))
		return ERR_PARAM;
	snprintf(key, sizeof(key), c ? "%s %s %s" : "%s %s", a, b, c);
	set(l, key, display, 0, 0);
	return 0;
}

int LlDbAddTableRelationA(int h, const char *table, const char *parent, const char *id, const char *display)
{
	JOB(h);
	return addids(&j->relations, table, parent, id ? id : "", display);
}

int LlDbAddTableSortOrderA(int h, const char *table, const char *id, const char *display)
{
	JOB(h);
	return addids(&j->dbsorts, table, id, NULL, display);
}

int LlDbSetMasterTableA(int h, const char *table)
{
	JOB(h);
	snprintf(j->master, sizeof(j->master), "%s", table ? table : "");
	return 0;
}

int LlPrintDbGetCurrentTableA(int h, char *buf, int size, int path)
{
	PRINTJOB(h);
	put(buf, size, currenttable(j));
	return 0;
}

/* The last id of the first entry whose key starts with the current table. */
static int currentid(int h, int relation, char *buf, int size)
{
	entry *e;
	PRINTJOB(h);
	put(buf, size, "");
	for(e = relation ? j->p.relations.head : j->p.dbsorts.head; e; e = e->next)
		if(firstis(e->key, currenttable(j)))
		{
			put(buf, size, strrchr(e->key, ' ') + 1);
			break;
		}
	return 0;
}

int LlPrintDbGetCurrentTableRelationA(int h, char *buf, int size) { return currentid(h, 1, buf, size); }
int LlPrintDbGetCurrentTableSortOrderA(int h, char *buf, int size) { return currentid(h, 0, buf, size); }

int LlPrintDbGetRootTableCount(int h)
{
	entry *e;
	int n = 0;
	PRINTJOB(h);
	for(e = j->p.tables.head; e; e = e->next)
		n += isroot(&j->p, e->key);
	return n;
}

/* ---- RTF objects ---- */

int LlRTFCreateObject(int h)
{
	JOB(h);
	set(&j->rtf, keyof(++j->nextrtf), "", 0, 0);
	return j->nextrtf;
}

static entry *rtf(int h, int obj)
{
	job *j = getjob(h);
	return j ? find(&j->rtf, keyof(obj)) : NULL;
}

int LlRTFDeleteObject(int h, int obj)
{
	if(rtf(h, obj) == NULL)
		return ERR_HANDLE;
	drop(&getjob(h)->rtf, keyof(obj));
	return 0;
}

int LlRTFSetTextA(int h, int obj, const char *text)
{
	entry *e = rtf(h, obj);
	if(e == NULL)
		return ERR_HANDLE;
	free(e->val);
	e->val = newstr(text);
	return 0;
}

/* Flag 1 asks for plain text: groups, control words and their delimiting space are dropped. */
static char *rtftext(const char *s, int flags)
{
	char *out = newstr(s), *o = out;
	if(!(flags & 1))
		return out;
	while(*s)
	{
		if(*s == '{' || *s == '}')
			s++;
		else if(*s == '\\' && (s[1] == '\\' || s[1] == '{' || s[1] == '}'))
			*o++ = s[1], s += 2;
		else if(*s == '\\')
		{
			s++;
			s += strspn(s, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
			s += strspn(s, "-0123456789");
			if(*s == ' ')
				s++;
		}
		else
			*o++ = *s++;
	}
	*o = 0;
	return out;
}

int LlRTFGetTextLength(int h, int obj, int flags)
{
	entry *e = rtf(h, obj);
	char *t;
	int n;
	if(e == NULL)
		return ERR_HANDLE;
	t = rtftext(e->val, flags);
	n = (int)strlen(t) + 1;
	free(t);
	return n;
}

int LlRTFGetTextA(int h, int obj, int flags, char *buf, int size)
{
	entry *e = rtf(h, obj);
	char *t;
	if(e == NULL)
		return ERR_HANDLE;
	t = rtftext(e->val, flags);
	put(buf, size, t);
	free(t);
	return 0;
}

int LlRTFEditObject(int h, int obj, intptr_t wnd, intptr_t dc, int type, int modal) { return rtf(h, obj) ? 0 : ERR_HANDLE; }
int LlRTFCopyToClipboard(int h, int obj) { return rtf(h, obj) ? 0 : ERR_HANDLE; }
int LlRTFDisplay(int h, int obj, intptr_t dc, int rect, int restart, intptr_t state) { return rtf(h, obj) ? 0 : ERR_HANDLE; }

int LlRTFEditorProhibitAction(int h, int obj, int id)
{
	if(rtf(h, obj) == NULL)
		return ERR_HANDLE;
	return prohibit(h, "rtf", keyof(id));
}

/* ---- storage files ---- */

static storage *getstg(int h)
{
	return h >= 1 && h < MAX_HANDLES && stgs[h].open ? &stgs[h] : NULL;
}

/* Every storage call leaves its result for LlStgsysGetLastError. */
#define STG(h) storage *s = getstg(h); if(s == NULL) return ERR_HANDLE
#define DONE(rc) return done(s, rc)

static int done(storage *s, int rc)
{
	s->err = rc < 0 ? rc : 0;
	return rc;
}

/* The index of the n-th line (from 1) with the keyword in from..to, or -1. */
static int nth(lines *l, const char *keyword, int n, int from, int to)
{
	int i;
	for(i = from; i < to; i++)
		if(starts(l->v[i], keyword) && --n == 0)
			return i;
	return -1;
}

static int count(lines *l, const char *keyword, int from, int to)
{
	int i, n = 0;
	for(i = from; i < to; i++)
		n += starts(l->v[i], keyword);
	return n;
}

/* The end of the block that starts at line i: the next job line, or page line too. */
static int blockend(lines *l, int i, int pages)
{
	for(i++; i < l->n; i++)
		if(starts(l->v[i], "job") || (pages && starts(l->v[i], "page")))
			break;
	return i;
}

static int jobstart(storage *s) { return nth(&s->l, "job", s->job, 0, s->l.n); }

static int pageline(storage *s, int page)
{
	int j = jobstart(s);
	return j < 0 || page < 1 ? -1 : nth(&s->l, "page", page, j, blockend(&s->l, j, 0));
}

static int pagecount(storage *s)
{
	int j = jobstart(s);
	return j < 0 ? 0 : count(&s->l, "page", j, blockend(&s->l, j, 0));
}

static int openstg(const char *file, int readonly, int create)
{
	int h;
	for(h = 1; h < MAX_HANDLES && stgs[h].open; h++)
		;
	if(h == MAX_HANDLES)
		return ERR_HANDLE;
	memset(&stgs[h], 0, sizeof(storage));
	if(create)
		push(&stgs[h].l, "storage 1");
	else if(load(&stgs[h].l, file) != 0 || stgs[h].l.n == 0 || !starts(stgs[h].l.v[0], "storage"))
	{
		release(&stgs[h].l);
		return ERR_FILE;
	}
	if(create && save(&stgs[h].l, file) != 0)
		return ERR_FILE;
	snprintf(stgs[h].path, PATH, "%s", file);
	stgs[h].open = stgs[h].job = 1;
	stgs[h].readonly = readonly;
	return h;
}

static int update(storage *s)
{
	return s->readonly ? ERR_FILE : save(&s->l, s->path);
}

int LlStgsysStorageOpenA(const char *file, const char *temp, int readonly, int onejob)
{
	return openstg(file, readonly, 0);
}

int LlStgsysStorageCreateA(const char *file, const char *temp, intptr_t dc, int area, int physical)
{
	return openstg(file, 0, 1);
}

void LlStgsysStorageClose(int h)
{
	storage *s = getstg(h);
	if(s == NULL)
		return;
	release(&s->l);
	memset(s, 0, sizeof(storage));
}

int LlStgsysGetAPIVersion(int h) { STG(h); DONE(STG_API_VERSION); }
int LlStgsysGetFileVersion(int h) { STG(h); DONE(atoi(rest(s->l.v[0]))); }
int LlStgsysGetJobCount(int h) { STG(h); DONE(count(&s->l, "job", 0, s->l.n)); }
int LlStgsysGetPageCount(int h) { STG(h); DONE(pagecount(s)); }
int LlStgsysGetLastError(int h) { storage *s = getstg(h); return s ? s->err : ERR_HANDLE; }

int LlStgsysGetFilenameA(int h, int job, int file, char *buf, int size)
{
	STG(h);
	if(job != -1 && (job < 1 || job > count(&s->l, "job", 0, s->l.n)))
		DONE(ERR_PARAM);
	put(buf, size, s->path);
	DONE(0);
}

int LlStgsysSetJob(int h, int job)
{
	STG(h);
	if(job < 1 || job > count(&s->l, "job", 0, s->l.n))
		DONE(ERR_PARAM);
	s->job = job;
	DONE(0);
}

int LlStgsysGetJobOptionValue(int h, int option)
{
	STG(h);
	DONE(option == STG_PAGECOUNT ? pagecount(s) : ERR_PARAM);
}

int LlStgsysGetPageOptionValue(int h, int page, int option)
{
	int p;
	STG(h);
	if((p = pageline(s, page)) < 0 || option != STG_PAGENUMBER)
		DONE(ERR_PARAM);
	DONE(atoi(rest(s->l.v[p])));
}

/* The page's "option <n>" line, or -1; *end is where the page ends. */
static int optionline(storage *s, int p, int option, int *end)
{
	char key[32];
	int i;
	*end = blockend(&s->l, p, 1);
	snprintf(key, sizeof(key), "option %d", option);
	for(i = p + 1; i < *end; i++)
		if(starts(s->l.v[i], key))
			return i;
	return -1;
}

int LlStgsysGetPageOptionStringA(int h, int page, int option, char *buf, int size)
{
	int p, o, end;
	STG(h);
	if((p = pageline(s, page)) < 0)
		DONE(ERR_PARAM);
	o = optionline(s, p, option, &end);
	put(buf, size, o < 0 ? "" : rest(rest(s->l.v[o])));
	DONE(0);
}

int LlStgsysSetPageOptionStringA(int h, int page, int option, const char *text)
{
	char line[TEXT + 32];
	int p, o, end;
	STG(h);
	if((p = pageline(s, page)) < 0)
		DONE(ERR_PARAM);
	if(s->readonly)
		DONE(ERR_FILE);
	if((o = optionline(s, p, option, &end)) >= 0)
		cut(&s->l, o, o + 1);
	snprintf(line, sizeof(line), "option %d %s", option, text);
	insert(&s->l, p + 1, line);
	DONE(update(s));
}

int LlStgsysAppend(int h, int other)
{
	storage *o = getstg(other);
	int i;
	STG(h);
	if(o == NULL)
		DONE(ERR_HANDLE);
	if(s->readonly)
		DONE(ERR_FILE);
	for(i = 1; i < o->l.n; i++)
		push(&s->l, o->l.v[i]);
	DONE(update(s));
}

int LlStgsysDeleteJob(int h, int job)
{
	int j;
	STG(h);
	if((j = nth(&s->l, "job", job, 0, s->l.n)) < 0)
		DONE(ERR_PARAM);
	if(s->readonly)
		DONE(ERR_FILE);
	cut(&s->l, j, blockend(&s->l, j, 0));
	if(s->job > count(&s->l, "job", 0, s->l.n))
		s->job = 1;
	DONE(update(s));
}

int LlStgsysDeletePage(int h, int page)
{
	int p;
	STG(h);
	if((p = pageline(s, page)) < 0)
		DONE(ERR_PARAM);
	if(s->readonly)
		DONE(ERR_FILE);
	cut(&s->l, p, blockend(&s->l, p, 1));
	DONE(update(s));
}

int LlStgsysGetPageMetafile(int h, int page)
{
	int m;
	STG(h);
	if(pageline(s, page) < 0)
		DONE(ERR_PARAM);
	for(m = 1; m < MAX_HANDLES && metafiles[m]; m++)
		;
	if(m == MAX_HANDLES)
		DONE(ERR_HANDLE);
	metafiles[m] = 1;
	DONE(m);
}

/* There are no Win16 metafiles. */
int LlStgsysGetPageMetafile16(int h, int page) { STG(h); DONE(0); }

int LlStgsysDestroyMetafile(int m)
{
	if(m < 1 || m >= MAX_HANDLES || !metafiles[m])
		return ERR_HANDLE;
	metafiles[m] = 0;
	return 0;
}

/* There is no device to draw on: the page is checked, and nothing is drawn. */
int LlStgsysDrawPage(int h, intptr_t dc, intptr_t prndc, int ask, int rect, int page, int fit, int reserved)
{
	STG(h);
	DONE(pageline(s, page) < 0 ? ERR_PARAM : 0);
}

int LlStgsysDeleteFiles(int h)
{
	STG(h);
	DONE(remove(s->path) == 0 ? 0 : ERR_FILE);
}

/* Pages from..to of the current job, counted from 1. */
int LlStgsysPrintA(int h, const char *printer, const char *printer2, int from, int to, int copies, int flags, const char *message, intptr_t wnd)
{
	int first, last;
	STG(h);
	if(from < 1 || to < from || (first = pageline(s, from)) < 0 || (last = pageline(s, to)) < 0)
		DONE(ERR_PARAM);
	DONE(spool(printer ? printer : "", &s->l, first, blockend(&s->l, last, 1), copies));
}

int LlStgsysStoragePrintA(const char *file, const char *temp, const char *printer, const char *printer2, int from, int to, int copies, int flags, const char *message, intptr_t wnd)
{
	int rc, h = openstg(file, 1, 0);
	if(h < 0)
		return h;
	rc = LlStgsysPrintA(h, printer, printer2, from, to, copies, flags, message, wnd);
	LlStgsysStorageClose(h);
	return rc;
}

int LlStgsysConvertA(int h, const char *dest, const char *format)
{
	FILE *f;
	int j;
	STG(h);
	if(format == NULL || strcasecmp(format, "TXT") != 0)
		DONE(ERR_PARAM);
	if((f = fopen(dest, "w")) == NULL)
		DONE(ERR_FILE);
	j = jobstart(s);
	if(j >= 0)
		render(f, &s->l, j, blockend(&s->l, j, 0));
	fclose(f);
	DONE(0);
}

/* ---- mail ---- */

static mailjob *getmail(int h)
{
	return h >= 1 && h < MAX_HANDLES && mails[h].open ? &mails[h] : NULL;
}

int LsMailJobOpen(int lang)
{
	int h;
	if(!language(lang))
		return ERR_LANGUAGE;
	for(h = 1; h < MAX_HANDLES && mails[h].open; h++)
		;
	if(h == MAX_HANDLES)
		return ERR_HANDLE;
	mails[h].open = 1;
	return h;
}

int LsMailJobClose(int h)
{
	mailjob *m = getmail(h);
	if(m == NULL)
		return ERR_HANDLE;
	clear(&m->options);
	m->open = 0;
	return 0;
}

int LsMailSetOptionStringA(int h, const char *option, const char *value)
{
	mailjob *m = getmail(h);
	if(m == NULL)
		return ERR_HANDLE;
	if(option == NULL || *option == 0)
		return ERR_PARAM;
	set(&m->options, option, value, 0, 0);
	return 0;
}

/* Writes the message, one "<option>: <value>" line each, into <temp>/outbox. */
int LsMailSendFile(int h, intptr_t wnd)
{
	char path[PATH];
	entry *e, *to;
	FILE *f;
	mailjob *m = getmail(h);
	if(m == NULL)
		return ERR_HANDLE;
	if((to = find(&m->options, "To")) == NULL || *to->val == 0)
		return ERR_RECIPIENT;
	snprintf(path, sizeof(path), "%s/outbox", tempdir());
	mkdir(path, 0777);
	snprintf(path, sizeof(path), "%s/outbox/%d-%d.txt", tempdir(), (int)getpid(), ++sentmails);
	if((f = fopen(path, "w")) == NULL)
		return ERR_FILE;
	for(e = m->options.head; e; e = e->next)
		fprintf(f, "%s: %s\n", e->key, e->val);
	fclose(f);
	if(maildebug)
		fprintf(stderr, "mail sent to %s: %s\n", to->val, path);
	return 0;
}

int LsMailConfigurationDialogA(intptr_t wnd, const char *subkey, int flags, int lang) { return 0; }
