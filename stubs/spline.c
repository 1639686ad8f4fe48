/*
 * Part of the plain stand-in for the native solver dcu3d56.dll (see dcu3d56.h): spline curves,
 * spline surfaces and generated surfaces. It keeps the data the application hands over, merges
 * updates into it, answers enquiries from it and evaluates the B-splines it describes; it solves
 * nothing, so a spline that depends on its interpolation conditions stays unsolved.
 */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "dcu3d56.h"

/* BSStatus */
#define BS_OK 0
#define BS_NOT_A_SPLINE 1
#define BS_BAD_DATA 2
#define BS_NOT_SOLVED 4

/* BSDataMask */
#define BSM_RIGIDITY (1 << 0)
#define BSM_PERIODICITY (1 << 1)
#define BSM_RATIONALITY (1 << 2)
#define BSM_PLANARITY (1 << 3)
#define BSM_DEPENDENCE (1 << 4)
#define BSM_SOLVING_MODE (1 << 5)
#define BSM_PARAMETERISATION (1 << 6)
#define BSM_KNOT_GENERATION (1 << 7)
#define BSM_DEGREE (1 << 8)
#define BSM_KNOT_VECTOR (1 << 9)
#define BSM_CPN (1 << 10)
#define BSM_CP_G_NODES (1 << 11)
#define BSM_CP_VECTORS (1 << 12)
#define BSM_CP_WEIGHTS (1 << 13)
#define BSM_CP_FREEDOMS (1 << 14)
#define BSM_INTERP_N (1 << 15)
#define BSM_INTERP_G_NODES (1 << 16)
#define BSM_INTERP_VECTORS (1 << 17)
#define BSM_INTERP_PARAMETERS (1 << 18)
#define BSM_INTERP_TYPES (1 << 19)
#define BSM_INTERP_WEIGHTS (1 << 20)
#define BSM_INTERP_DURATIONS (1 << 21)
#define BSM_INTERP_STATUSES (1 << 22)
#define BSM_INTERP_CON_BAL (1 << 23)
#define BSM_INTERP_D_STATUSES (1 << 24)
#define BSM_INTERP_MAGNITUDE (1 << 25)

/* BSSurfaceDataMask */
#define BSSM_RIGIDITY (1 << 0)
#define BSSM_U_PERIODICITY (1 << 1)
#define BSSM_V_PERIODICITY (1 << 2)
#define BSSM_RATIONALITY (1 << 3)
#define BSSM_U_DEGREE (1 << 4)
#define BSSM_V_DEGREE (1 << 5)
#define BSSM_U_KNOT_VECTOR (1 << 6)
#define BSSM_V_KNOT_VECTOR (1 << 7)
#define BSSM_U_CPN (1 << 8)
#define BSSM_V_CPN (1 << 9)
#define BSSM_CP_VECTORS (1 << 10)
#define BSSM_CP_WEIGHTS (1 << 11)

/* GeneratedSurfaceDataMask */
#define GSM_TYPE 0x01
#define GSM_GENERATOR_BS 0x02
#define GSM_GENERATOR_GNODE 0x04
#define GSM_DIRECTION 0x08
#define GSM_BASEPOINT 0x10

/* GeneratedSurfaceStatus */
#define GS_OK 0
#define GS_UNDEFINED_ERROR 0x01
#define GS_INVALID_GENERATOR 0x02
#define GS_SWEEP_DIRECTION_INCORRECT 0x08

/* GType */
#define GT_SWEEP_SURFACE 6
#define GT_SPIN_SURFACE 15
#define GT_SWEEP_SPLINE_SURFACE 19

/* BSDependence Interp, BSPeriodicity Per, DiscontinuitySide Lower */
#define DEPENDENCE_INTERP 1
#define PERIODICITY_PER 1
#define SIDE_LOWER 0

/* A spline curve's data as the wrapper lays it out (InternalBSData.Marshalable). */
typedef struct {
    int data_mask;
    int bad_data_mask;
    int rigidity, periodicity, rationality, planarity, dependence, solving_mode, parameterisation,
        knot_generation;
    int degree;
    double *knot_vector;
    int cp_n;
    dcm_node **cp_g_nodes;
    double *cp_vectors;
    double *cp_weights;
    int *cp_freedoms;
    int interp_n;
    dcm_node **interp_g_nodes;
    double *interp_vectors;
    double *interp_parameters;
    int *interp_types;
    double *interp_weights;
    int *interp_durations;
    int *interp_statuses;
    int interp_con_bal;
    int *interp_d_statuses;
    int interp_magnitude;
} bs_data;

/* A spline surface's data as the wrapper lays it out (InternalBSSurfaceData.Marshalable). The
   control point (i, j), i along u and j along v, is entry i * v_cp_n + j of cp_vectors and
   cp_weights. */
typedef struct {
    int surface_data_mask;
    int rigidity, u_periodicity, v_periodicity, rationality;
    int u_degree, v_degree;
    double *u_knot_vector, *v_knot_vector;
    int u_cp_n, v_cp_n;
    double *cp_vectors;
    double *cp_weights;
} bs_surface;

/* A generated surface's data as the wrapper lays it out (InternalGeneratedSurfaceData.Marshalable). */
typedef struct {
    int gen_surf_datamask;
    int gen_surf_bad_data_mask;
    int type;
    bs_data *generator_bs;
    dcm_node *generator_gnode;
    double direction[3];
    double basepoint[3];
} gen_data;

/* What the stand-in keeps for a node behind n->bs. Held arrays are its own copies, and a held
   array is one whose pointer is not null; the data mask marks the scalars given. */
enum { BS_CURVE, BS_SURFACE, BS_GENERATED };
typedef struct {
    int kind;              /* BS_* */
    bs_data curve;         /* a spline curve, or the generator spline of a generated surface */
    bs_surface surface;
    int type;              /* of a generated surface: a GType */
    dcm_node *generator;   /* its generator given as a geometry node */
    double direction[3];
    double basepoint[3];
} bs_node;

/* ---------------------------------------------------------------- fields */

/* What an array's length follows. */
enum { BY_KNOTS, BY_CP, BY_CP3, BY_INTERP, BY_INTERP3, BY_PARAMETERS, BY_U_KNOTS, BY_V_KNOTS, BY_GRID,
       BY_GRID3 };

/* One field of bs_data or bs_surface: its bit in the mask, where it is, and for an array the
   size of an element (0 for a scalar) and what its length follows. */
typedef struct {
    int bit;
    size_t offset;
    size_t size;
    int by;
} field;

typedef struct {
    const field *fields;
    int n;
} layout;

#define SCALAR(bit, s, name) { bit, offsetof(s, name), 0, 0 }
#define ARRAY(bit, s, name, by) { bit, offsetof(s, name), sizeof *((s *)0)->name, by }

static const field curve_fields[] = {
    SCALAR(BSM_RIGIDITY, bs_data, rigidity),
    SCALAR(BSM_PERIODICITY, bs_data, periodicity),
    SCALAR(BSM_RATIONALITY, bs_data, rationality),
    SCALAR(BSM_PLANARITY, bs_data, planarity),
    SCALAR(BSM_DEPENDENCE, bs_data, dependence),
    SCALAR(BSM_SOLVING_MODE, bs_data, solving_mode),
    SCALAR(BSM_PARAMETERISATION, bs_data, parameterisation),
    SCALAR(BSM_KNOT_GENERATION, bs_data, knot_generation),
    SCALAR(BSM_DEGREE, bs_data, degree),
    SCALAR(BSM_CPN, bs_data, cp_n),
    SCALAR(BSM_INTERP_N, bs_data, interp_n),
    SCALAR(BSM_INTERP_CON_BAL, bs_data, interp_con_bal),
    SCALAR(BSM_INTERP_MAGNITUDE, bs_data, interp_magnitude),
    ARRAY(BSM_KNOT_VECTOR, bs_data, knot_vector, BY_KNOTS),
    ARRAY(BSM_CP_G_NODES, bs_data, cp_g_nodes, BY_CP),
    ARRAY(BSM_CP_VECTORS, bs_data, cp_vectors, BY_CP3),
    ARRAY(BSM_CP_WEIGHTS, bs_data, cp_weights, BY_CP),
    ARRAY(BSM_CP_FREEDOMS, bs_data, cp_freedoms, BY_CP),
    ARRAY(BSM_INTERP_G_NODES, bs_data, interp_g_nodes, BY_INTERP),
    ARRAY(BSM_INTERP_VECTORS, bs_data, interp_vectors, BY_INTERP3),
    ARRAY(BSM_INTERP_PARAMETERS, bs_data, interp_parameters, BY_PARAMETERS),
    ARRAY(BSM_INTERP_TYPES, bs_data, interp_types, BY_INTERP),
    ARRAY(BSM_INTERP_WEIGHTS, bs_data, interp_weights, BY_INTERP),
    ARRAY(BSM_INTERP_DURATIONS, bs_data, interp_durations, BY_INTERP),
    ARRAY(BSM_INTERP_STATUSES, bs_data, interp_statuses, BY_INTERP),
    ARRAY(BSM_INTERP_D_STATUSES, bs_data, interp_d_statuses, BY_INTERP),
};

static const field surface_fields[] = {
    SCALAR(BSSM_RIGIDITY, bs_surface, rigidity),
    SCALAR(BSSM_U_PERIODICITY, bs_surface, u_periodicity),
    SCALAR(BSSM_V_PERIODICITY, bs_surface, v_periodicity),
    SCALAR(BSSM_RATIONALITY, bs_surface, rationality),
    SCALAR(BSSM_U_DEGREE, bs_surface, u_degree),
    SCALAR(BSSM_V_DEGREE, bs_surface, v_degree),
    SCALAR(BSSM_U_CPN, bs_surface, u_cp_n),
    SCALAR(BSSM_V_CPN, bs_surface, v_cp_n),
    ARRAY(BSSM_U_KNOT_VECTOR, bs_surface, u_knot_vector, BY_U_KNOTS),
    ARRAY(BSSM_V_KNOT_VECTOR, bs_surface, v_knot_vector, BY_V_KNOTS),
    ARRAY(BSSM_CP_VECTORS, bs_surface, cp_vectors, BY_GRID3),
    ARRAY(BSSM_CP_WEIGHTS, bs_surface, cp_weights, BY_GRID),
};

static const layout curve_layout = { curve_fields, sizeof curve_fields / sizeof *curve_fields };
static const layout surface_layout = { surface_fields, sizeof surface_fields / sizeof *surface_fields };

/* The mask is the first field of both structs. */
#define MASK(d) (*(int *)(d))
#define INT_AT(d, f) (*(int *)((char *)(d) + (f)->offset))
#define ARRAY_AT(d, f) (*(void **)((char *)(d) + (f)->offset))

static int count_of(const void *d, int by)
{
    const bs_data *c = d;
    const bs_surface *f = d;
    switch (by) {
    case BY_KNOTS: return c->cp_n + c->degree + 1;
    case BY_CP: return c->cp_n;
    case BY_CP3: return 3 * c->cp_n;
    case BY_INTERP: return c->interp_n;
    case BY_INTERP3: return 3 * c->interp_n;
    case BY_PARAMETERS: return c->interp_n + (c->periodicity == PERIODICITY_PER);
    case BY_U_KNOTS: return f->u_cp_n + f->u_degree + 1;
    case BY_V_KNOTS: return f->v_cp_n + f->v_degree + 1;
    case BY_GRID: return f->u_cp_n * f->v_cp_n;
    default: return 3 * f->u_cp_n * f->v_cp_n;
    }
}

static void *copy_array(const void *from, size_t bytes)
{
    void *to = malloc(bytes + 1);
    memcpy(to, from, bytes);
    return to;
}

static void free_arrays(const layout *l, void *d)
{
    for (int i = 0; i < l->n; i++)
        if (l->fields[i].size != 0) {
            free(ARRAY_AT(d, &l->fields[i]));
            ARRAY_AT(d, &l->fields[i]) = NULL;
        }
}

/* to becomes a copy of from with arrays of its own. */
static void copy_data(const layout *l, void *to, const void *from, size_t size)
{
    memcpy(to, from, size);
    for (int i = 0; i < l->n; i++) {
        const field *f = &l->fields[i];
        if (f->size != 0 && ARRAY_AT(from, f) != NULL)
            ARRAY_AT(to, f) = copy_array(ARRAY_AT(from, f), (size_t)count_of(from, f->by) * f->size);
    }
}

/* Takes the scalars that in's mask marks into d. */
static void merge_scalars(const layout *l, void *d, const void *in)
{
    for (int i = 0; i < l->n; i++) {
        const field *f = &l->fields[i];
        if (f->size == 0 && (MASK(in) & f->bit)) {
            INT_AT(d, f) = INT_AT(in, f);
            MASK(d) |= f->bit;
        }
    }
}

/*
 * Takes the arrays that in's mask marks into d, each as long as d's merged counts make it (a
 * null array drops the field). Answers the bits of the arrays d holds on to whose length their
 * counts, as they were in before, no longer give.
 */
static int merge_arrays(const layout *l, void *d, const void *before, const void *in)
{
    int bad = 0;
    for (int i = 0; i < l->n; i++) {
        const field *f = &l->fields[i];
        if (f->size == 0)
            continue;
        if (MASK(in) & f->bit) {
            free(ARRAY_AT(d, f));
            ARRAY_AT(d, f) = NULL;
            if (ARRAY_AT(in, f) != NULL)
                ARRAY_AT(d, f) = copy_array(ARRAY_AT(in, f), (size_t)count_of(d, f->by) * f->size);
        } else if (ARRAY_AT(d, f) != NULL && count_of(d, f->by) != count_of(before, f->by)) {
            bad |= f->bit;
        }
    }
    return bad;
}

/* The fields that mask marks whose values differ between a and b. */
static int changed_fields(const layout *l, const void *a, const void *b, int mask)
{
    int changed = 0;
    for (int i = 0; i < l->n; i++) {
        const field *f = &l->fields[i];
        if (!(mask & f->bit))
            continue;
        if (f->size == 0) {
            if (INT_AT(a, f) != INT_AT(b, f))
                changed |= f->bit;
            continue;
        }
        void *x = ARRAY_AT(a, f), *y = ARRAY_AT(b, f);
        int n = count_of(a, f->by);
        if ((x == NULL) != (y == NULL) || n != count_of(b, f->by)
            || (x != NULL && memcmp(x, y, (size_t)n * f->size) != 0))
            changed |= f->bit;
    }
    return changed;
}

/* Fills the scalars out's mask asks for, and the arrays it asks for whose buffers it gives
   (sized from the counts already answered): what d holds, zeros where it holds nothing. */
static void answer_fields(const layout *l, const void *d, void *out)
{
    for (int i = 0; i < l->n; i++) {
        const field *f = &l->fields[i];
        if (!(MASK(out) & f->bit))
            continue;
        if (f->size == 0) {
            INT_AT(out, f) = INT_AT(d, f);
        } else if (ARRAY_AT(out, f) != NULL) {
            size_t bytes = (size_t)count_of(d, f->by) * f->size;
            if (ARRAY_AT(d, f) != NULL)
                memcpy(ARRAY_AT(out, f), ARRAY_AT(d, f), bytes);
            else
                memset(ARRAY_AT(out, f), 0, bytes);
        }
    }
}

/* ---------------------------------------------------------------- B-spline evaluation */

/* Knots that fit: n + degree + 1 of them that never decrease, and, once there are more control
   points than the degree, a parameter range that is not empty. */
static int knots_fit(const double *k, int degree, int n)
{
    for (int i = 0; i < n + degree; i++)
        if (k[i + 1] < k[i])
            return 0;
    return n <= degree || k[degree] < k[n];
}

/* The knots used when none are given: uniform, clamped at both ends unless periodic. */
static void default_knots(int degree, int n, int periodic, double *k)
{
    for (int i = 0; i < n + degree + 1; i++) {
        k[i] = i - degree;
        if (!periodic && k[i] < 0)
            k[i] = 0;
        if (!periodic && i > n)
            k[i] = n - degree;
    }
}

static double *knots_in_use(const double *held, int degree, int n, int periodic)
{
    double *k = malloc(sizeof *k * (size_t)(n + degree + 2));
    if (held != NULL)
        memcpy(k, held, sizeof *k * (size_t)(n + degree + 1));
    else
        default_knots(degree, n, periodic, k);
    return k;
}

/* The index i, degree <= i < n, of the knot interval [k[i], k[i + 1]] that holds t: at a knot,
   the interval below it for the lower side, else the one above. */
static int find_span(const double *k, int degree, int n, double t, int side)
{
    int i = degree;
    while (i < n - 1 && (side == SIDE_LOWER ? k[i + 1] < t : k[i + 1] <= t))
        i++;
    return i;
}

/* The point at t, in span s, of the B-spline of degree p over knots k and control points c of
   dim coordinates each (de Boor). */
static void de_boor(int dim, int p, const double *k, const double *c, int s, double t, double *out)
{
    double *d = malloc(sizeof *d * (size_t)((p + 1) * dim));
    memcpy(d, c + (s - p) * dim, sizeof *d * (size_t)((p + 1) * dim));
    for (int r = 1; r <= p; r++)
        for (int j = p; j >= r; j--) {
            double den = k[j + 1 + s - r] - k[j + s - p];
            double a = den > 0 ? (t - k[j + s - p]) / den : 0;
            for (int x = 0; x < dim; x++)
                d[j * dim + x] = (1 - a) * d[(j - 1) * dim + x] + a * d[j * dim + x];
        }
    memcpy(out, d + p * dim, sizeof *d * (size_t)dim);
    free(d);
}

/*
 * The derivatives 0 to n_der at t of the B-spline of degree p over knots k and n control points
 * c of dim coordinates each, dim values each into out. The dth derivative is the B-spline of
 * degree p - d over the knots from k[d] whose control points come from those of the one before.
 */
static void spline_ders(int dim, int p, int n, const double *k, const double *c, double t, int side, int n_der,
                        double *out)
{
    double *q = malloc(sizeof *q * (size_t)(n * dim + 1));
    memcpy(q, c, sizeof *q * (size_t)(n * dim));
    int s = find_span(k, p, n, t, side);
    for (int d = 0; d <= n_der; d++) {
        if (d > p) {
            memset(out + d * dim, 0, sizeof *out * (size_t)dim);
            continue;
        }
        de_boor(dim, p - d, k + d, q, s - d, t, out + d * dim);
        for (int i = 0; i < n - d - 1; i++) {
            double den = k[i + p + 1] - k[i + d + 1];
            for (int x = 0; x < dim; x++)
                q[i * dim + x] = den > 0 ? (p - d) * (q[(i + 1) * dim + x] - q[i * dim + x]) / den : 0;
        }
    }
    free(q);
}

static double binomial(int n, int k)
{
    double b = 1;
    for (int i = 1; i <= k; i++)
        b = b * (n - k + i) / i;
    return b;
}

/*
 * The derivatives of a rational spline from those of its homogeneous form (x w, y w, z w, w):
 * entry (k, l), the kth derivative in u and the lth in v, sits at k * stride + l, 4 values each
 * in a and 3 in out; l stays 0 for a curve.
 */
static void rational_ders(const double *a, int n_der, int stride, int surface, double *out)
{
    for (int k = 0; k <= n_der; k++)
        for (int l = 0; l <= (surface ? n_der - k : 0); l++)
            for (int x = 0; x < 3; x++) {
                double v = a[(k * stride + l) * 4 + x];
                for (int i = 0; i <= k; i++)
                    for (int j = 0; j <= l; j++)
                        if (i + j > 0)
                            v -= binomial(k, i) * binomial(l, j) * a[(i * stride + j) * 4 + 3]
                                 * out[((k - i) * stride + l - j) * 3 + x];
                out[(k * stride + l) * 3 + x] = v / a[3];
            }
}

/* The distinct knots strictly inside the parameter range at which the nth derivative jumps: a
   knot of multiplicity m leaves the spline only degree - m times differentiable there. Answers
   how many; fills values when given. */
static int knot_discontinuities(const double *k, int degree, int n, int nth_der, double *values)
{
    int count = 0;
    for (int i = degree + 1; i < n;) {
        int m = 1;
        while (i + m < n && k[i + m] == k[i])
            m++;
        if (k[i] > k[degree] && k[i] < k[n] && nth_der > degree - m) {
            if (values != NULL)
                values[count] = k[i];
            count++;
        }
        i += m;
    }
    return count;
}

/* ---------------------------------------------------------------- spline curves */

/* A spline curve ready to evaluate: its knots and its control points, homogeneous when weighted. */
typedef struct {
    int degree, n, dim;
    double *knots;
    double *cps;
} curve;

static int curve_status(const bs_data *b)
{
    return b->dependence == DEPENDENCE_INTERP ? BS_NOT_SOLVED : BS_OK;
}

/* Control point i: the point of its geometry node, read through point_point, else its vector. */
static void control_point(dcm_system *s, const bs_data *b, int i, double *p)
{
    dcm_node *g = b->cp_g_nodes != NULL ? b->cp_g_nodes[i] : NULL;
    if (g != NULL && s->fn[FN_POINT_POINT] != NULL)
        ((void (*)(double *, void *))s->fn[FN_POINT_POINT])(p, g->app);
    else if (b->cp_vectors != NULL)
        memcpy(p, b->cp_vectors + 3 * i, sizeof *p * 3);
    else
        p[0] = p[1] = p[2] = 0;
}

static double *curve_knots(const bs_data *b)
{
    return knots_in_use(b->knot_vector, b->degree, b->cp_n, b->periodicity == PERIODICITY_PER);
}

static int curve_of(dcm_system *s, const bs_data *b, curve *c)
{
    if (curve_status(b) != BS_OK)
        return curve_status(b);
    c->degree = b->degree;
    c->n = b->cp_n;
    c->dim = b->cp_weights != NULL ? 4 : 3;
    c->knots = curve_knots(b);
    c->cps = malloc(sizeof *c->cps * (size_t)(c->n * c->dim + 1));
    for (int i = 0; i < c->n; i++) {
        double p[3], w = c->dim == 4 ? b->cp_weights[i] : 1;
        control_point(s, b, i, p);
        for (int x = 0; x < 3; x++)
            c->cps[i * c->dim + x] = p[x] * w;
        if (c->dim == 4)
            c->cps[i * 4 + 3] = w;
    }
    return BS_OK;
}

static void curve_free(curve *c)
{
    free(c->knots);
    free(c->cps);
}

/* The point and derivatives up to n_der at t, 3 values each. */
static void curve_ders(const curve *c, double t, int side, int n_der, double *out)
{
    double *a = malloc(sizeof *a * (size_t)((n_der + 1) * c->dim + 1));
    spline_ders(c->dim, c->degree, c->n, c->knots, c->cps, t, side, n_der, a);
    if (c->dim == 4)
        rational_ders(a, n_der, 1, 0, out);
    else
        memcpy(out, a, sizeof *a * (size_t)((n_der + 1) * 3));
    free(a);
}

static int fits_node(dcm_system *s, dcm_node **nodes, int n)
{
    for (int i = 0; nodes != NULL && i < n; i++)
        if (nodes[i] != NULL && stub_find(s, nodes[i], KIND_G) == NULL)
            return 0;
    return 1;
}

/*
 * Merges the fields in marks into b, the data held before (or nothing, for an add), and sets
 * in->bad_data_mask to the fields that do not fit. Answers whether all fit; b is then the new
 * data, else b is to be dropped.
 */
static int bs_merge(dcm_system *s, bs_data *b, const bs_data *before, bs_data *in)
{
    int bad = 0;
    merge_scalars(&curve_layout, b, in);
    if (b->degree < 1)
        bad |= BSM_DEGREE;
    if (b->cp_n < 0)
        bad |= BSM_CPN;
    if (b->interp_n < 0)
        bad |= BSM_INTERP_N;
    if (bad == 0)
        bad = merge_arrays(&curve_layout, b, before, in);
    if (bad == 0) {
        if (b->dependence != DEPENDENCE_INTERP && b->cp_n < b->degree + 1)
            bad |= BSM_CPN;
        if (b->dependence != DEPENDENCE_INTERP && b->cp_vectors == NULL && b->cp_g_nodes == NULL)
            bad |= BSM_CP_VECTORS;
        if (b->knot_vector != NULL && !knots_fit(b->knot_vector, b->degree, b->cp_n))
            bad |= BSM_KNOT_VECTOR;
        for (int i = 0; b->cp_weights != NULL && i < b->cp_n; i++)
            if (!(b->cp_weights[i] > 0))
                bad |= BSM_CP_WEIGHTS;
        if (!fits_node(s, b->cp_g_nodes, b->cp_n))
            bad |= BSM_CP_G_NODES;
        if (!fits_node(s, b->interp_g_nodes, b->interp_n))
            bad |= BSM_INTERP_G_NODES;
    }
    in->bad_data_mask = bad;
    return bad == 0;
}

/* Answers an enquiry: the counts always, the rest as answer_fields does, with the knots in use,
   the control points as they stand and unit weights where none are held. */
static void bs_answer(dcm_system *s, const bs_data *b, bs_data *out)
{
    int mask = out->data_mask;
    out->bad_data_mask = 0;
    out->degree = b->degree;
    out->cp_n = b->cp_n;
    out->interp_n = b->interp_n;
    answer_fields(&curve_layout, b, out);
    if ((mask & BSM_KNOT_VECTOR) && out->knot_vector != NULL) {
        double *k = curve_knots(b);
        memcpy(out->knot_vector, k, sizeof *k * (size_t)(b->cp_n + b->degree + 1));
        free(k);
    }
    for (int i = 0; (mask & BSM_CP_VECTORS) && out->cp_vectors != NULL && i < b->cp_n; i++)
        control_point(s, b, i, out->cp_vectors + 3 * i);
    for (int i = 0; (mask & BSM_CP_WEIGHTS) && out->cp_weights != NULL && !b->cp_weights && i < b->cp_n; i++)
        out->cp_weights[i] = 1;
}

static bs_node *held(dcm_system *s, void *node, int kind)
{
    dcm_node *n = stub_find(s, node, KIND_G);
    bs_node *b = n == NULL ? NULL : n->bs;
    return b != NULL && b->kind == kind ? b : NULL;
}

/* A new geometry node for ag, as DCM3_add_g makes one, keeping b. */
static dcm_node *add_node(dcm_system *s, void *ag, bs_node *b)
{
    dcm_node *n = stub_new_node(s, KIND_G, ag);
    n->bs = b;
    return n;
}

static void bs_node_free(bs_node *b)
{
    if (b == NULL)
        return;
    free_arrays(&curve_layout, &b->curve);
    free_arrays(&surface_layout, &b->surface);
    free(b);
}

static void forget_node(dcm_node **nodes, int n, dcm_node *gone)
{
    for (int i = 0; nodes != NULL && i < n; i++)
        if (nodes[i] == gone)
            nodes[i] = NULL;
}

/* Drops what is kept for n, and n wherever a spline refers to it. */
void bs_node_erased(dcm_system *s, dcm_node *n)
{
    for (dcm_node *m = s->first; m != NULL; m = m->next) {
        bs_node *b = m->bs;
        if (b == NULL)
            continue;
        if (b->generator == n)
            b->generator = NULL;
        forget_node(b->curve.cp_g_nodes, b->curve.cp_n, n);
        forget_node(b->curve.interp_g_nodes, b->curve.interp_n, n);
    }
    bs_node_free(n->bs);
    n->bs = NULL;
}

EXPORT dcm_node *DCM3_add_spline_g(dcm_system *s, void *ag, bs_data *data, int *status)
{
    ENTER(s);
    bs_data none = { 0 };
    bs_node *b = calloc(1, sizeof *b);
    b->kind = BS_CURVE;
    if (s == NULL || !bs_merge(s, &b->curve, &none, data)) {
        bs_node_free(b);
        *status = BS_BAD_DATA;
        return NULL;
    }
    *status = curve_status(&b->curve);
    return add_node(s, ag, b);
}

/* Merges the update into what is held when it all fits; a change goes to the application. */
EXPORT int DCM3_update_spline(dcm_system *s, void *sgn, bs_data *data)
{
    ENTER(s);
    dcm_node *n = stub_find(s, sgn, KIND_G);
    bs_node *b = held(s, sgn, BS_CURVE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    bs_data next;
    copy_data(&curve_layout, &next, &b->curve, sizeof next);
    if (!bs_merge(s, &next, &b->curve, data)) {
        free_arrays(&curve_layout, &next);
        return BS_BAD_DATA;
    }
    int changed = changed_fields(&curve_layout, &b->curve, &next, data->data_mask);
    free_arrays(&curve_layout, &b->curve);
    b->curve = next;
    if (changed != 0 && s->fn[FN_SPLINE_CHANGED] != NULL)
        ((void (*)(void *))s->fn[FN_SPLINE_CHANGED])(n->app);
    if (changed != 0 && s->fn[FN_SPLINE_STATUS] != NULL)
        ((void (*)(void *))s->fn[FN_SPLINE_STATUS])(n->app);
    if (changed != 0 && s->fn[FN_SPLINE_UPDATE] != NULL)
        ((void (*)(void *, int))s->fn[FN_SPLINE_UPDATE])(n->app, changed);
    return curve_status(&b->curve);
}

EXPORT int DCM3_enquire_spline(dcm_system *s, void *sgn, bs_data *data)
{
    ENTER(s);
    bs_node *b = held(s, sgn, BS_CURVE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    bs_answer(s, &b->curve, data);
    return curve_status(&b->curve);
}

/* Moves n points by the 4x4 matrix mat, stored row by row. */
static void transform_points(const double *mat, double *p, int n)
{
    for (int i = 0; p != NULL && i < n; i++, p += 3) {
        double q[3];
        for (int r = 0; r < 3; r++)
            q[r] = mat[r * 4] * p[0] + mat[r * 4 + 1] * p[1] + mat[r * 4 + 2] * p[2] + mat[r * 4 + 3];
        memcpy(p, q, sizeof q);
    }
}

/* Moves the control point vectors of a spline curve or surface. */
EXPORT int DCM3_transform_spline(dcm_system *s, void *sgn, double *mat)
{
    ENTER(s);
    bs_node *b = held(s, sgn, BS_CURVE);
    if (b != NULL) {
        transform_points(mat, b->curve.cp_vectors, b->curve.cp_n);
        return curve_status(&b->curve);
    }
    b = held(s, sgn, BS_SURFACE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    transform_points(mat, b->surface.cp_vectors, b->surface.u_cp_n * b->surface.v_cp_n);
    return BS_OK;
}

EXPORT int DCM3_spline_parameter_limits(dcm_system *s, void *sgn, double *min, double *max)
{
    ENTER(s);
    *min = *max = 0;
    bs_node *b = held(s, sgn, BS_CURVE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    if (curve_status(&b->curve) != BS_OK)
        return curve_status(&b->curve);
    double *k = curve_knots(&b->curve);
    *min = k[b->curve.degree];
    *max = k[b->curve.cp_n];
    free(k);
    return BS_OK;
}

/* The point and its derivatives up to n_der at t, 3 values each. */
EXPORT int DCM3_spline_evaluator(dcm_system *s, void *sgn, double t, int n_der, int side, double *c_array)
{
    ENTER(s);
    bs_node *b = held(s, sgn, BS_CURVE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    curve c;
    int status = curve_of(s, &b->curve, &c);
    if (status != BS_OK)
        return status;
    curve_ders(&c, t, side, n_der, c_array);
    curve_free(&c);
    return BS_OK;
}

/* Answers the count always, and fills discons when given. */
EXPORT int DCM3_spline_discontinuities(dcm_system *s, void *sgn, int nth_der, int *n_discons, double *discons)
{
    ENTER(s);
    *n_discons = 0;
    bs_node *b = held(s, sgn, BS_CURVE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    if (curve_status(&b->curve) != BS_OK)
        return curve_status(&b->curve);
    double *k = curve_knots(&b->curve);
    *n_discons = knot_discontinuities(k, b->curve.degree, b->curve.cp_n, nth_der, discons);
    free(k);
    return BS_OK;
}

/* ---------------------------------------------------------------- spline surfaces */

static double *surface_knots(const bs_surface *f, int v)
{
    return v ? knots_in_use(f->v_knot_vector, f->v_degree, f->v_cp_n, f->v_periodicity == PERIODICITY_PER)
             : knots_in_use(f->u_knot_vector, f->u_degree, f->u_cp_n, f->u_periodicity == PERIODICITY_PER);
}

/* Merges the fields in marks into f, the data held before (or nothing); answers whether all fit. */
static int surface_merge(bs_surface *f, const bs_surface *before, const bs_surface *in)
{
    merge_scalars(&surface_layout, f, in);
    if (f->u_degree < 1 || f->v_degree < 1 || f->u_cp_n < f->u_degree + 1 || f->v_cp_n < f->v_degree + 1)
        return 0;
    if (merge_arrays(&surface_layout, f, before, in) != 0 || f->cp_vectors == NULL)
        return 0;
    if (f->u_knot_vector != NULL && !knots_fit(f->u_knot_vector, f->u_degree, f->u_cp_n))
        return 0;
    if (f->v_knot_vector != NULL && !knots_fit(f->v_knot_vector, f->v_degree, f->v_cp_n))
        return 0;
    for (int i = 0; f->cp_weights != NULL && i < f->u_cp_n * f->v_cp_n; i++)
        if (!(f->cp_weights[i] > 0))
            return 0;
    return 1;
}

EXPORT dcm_node *DCM3_add_spline_surface_g(dcm_system *s, void *ag, bs_surface *data, int *status)
{
    ENTER(s);
    bs_surface none = { 0 };
    bs_node *b = calloc(1, sizeof *b);
    b->kind = BS_SURFACE;
    if (s == NULL || !surface_merge(&b->surface, &none, data)) {
        bs_node_free(b);
        *status = BS_BAD_DATA;
        return NULL;
    }
    *status = BS_OK;
    return add_node(s, ag, b);
}

/* Answers the degrees and counts always, the rest as answer_fields does, with the knots in use
   and unit weights where none are held. */
EXPORT int DCM3_enquire_spline_surface(dcm_system *s, void *sgn, bs_surface *data)
{
    ENTER(s);
    bs_node *b = held(s, sgn, BS_SURFACE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    bs_surface *f = &b->surface;
    int mask = data->surface_data_mask;
    data->u_degree = f->u_degree;
    data->v_degree = f->v_degree;
    data->u_cp_n = f->u_cp_n;
    data->v_cp_n = f->v_cp_n;
    answer_fields(&surface_layout, f, data);
    for (int v = 0; v < 2; v++) {
        double *out = v ? data->v_knot_vector : data->u_knot_vector;
        if (!(mask & (v ? BSSM_V_KNOT_VECTOR : BSSM_U_KNOT_VECTOR)) || out == NULL)
            continue;
        double *k = surface_knots(f, v);
        memcpy(out, k, sizeof *k * (size_t)(v ? f->v_cp_n + f->v_degree + 1 : f->u_cp_n + f->u_degree + 1));
        free(k);
    }
    for (int i = 0; (mask & BSSM_CP_WEIGHTS) && data->cp_weights != NULL && !f->cp_weights
                    && i < f->u_cp_n * f->v_cp_n; i++)
        data->cp_weights[i] = 1;
    return BS_OK;
}

EXPORT int DCM3_update_spline_surface(dcm_system *s, void *sgn, bs_surface *data)
{
    ENTER(s);
    bs_node *b = held(s, sgn, BS_SURFACE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    bs_surface next;
    copy_data(&surface_layout, &next, &b->surface, sizeof next);
    if (!surface_merge(&next, &b->surface, data)) {
        free_arrays(&surface_layout, &next);
        return BS_BAD_DATA;
    }
    free_arrays(&surface_layout, &b->surface);
    b->surface = next;
    return BS_OK;
}

/*
 * The point and the partial derivatives up to second order at (u, v), 3 values each: for each
 * order d, from d in u down to d in v (p, pu, pv, puu, puv, pvv). The surface is evaluated along
 * u for each column of control points, and the results along v.
 */
EXPORT int DCM3_spline_surface_evaluator(dcm_system *s, void *sgn, double u, double v, int n_der, int u_side,
                                         int v_side, double *c_array)
{
    ENTER(s);
    bs_node *b = held(s, sgn, BS_SURFACE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    if (n_der > 2)
        return BS_BAD_DATA;   /* the wrapper has room for second derivatives at most */
    bs_surface *f = &b->surface;
    int un = f->u_cp_n, vn = f->v_cp_n, n1 = n_der + 1, dim = f->cp_weights != NULL ? 4 : 3;
    double *uk = surface_knots(f, 0), *vk = surface_knots(f, 1);
    double *column = malloc(sizeof *column * (size_t)(un * dim));
    double *along_u = malloc(sizeof *along_u * (size_t)(n1 * vn * dim));
    double *ders = malloc(sizeof *ders * (size_t)(n1 * dim));
    double *a = calloc((size_t)(n1 * n1 * dim), sizeof *a);
    double *out = malloc(sizeof *out * (size_t)(n1 * n1 * 3));
    for (int j = 0; j < vn; j++) {
        for (int i = 0; i < un; i++) {
            double w = dim == 4 ? f->cp_weights[i * vn + j] : 1;
            for (int x = 0; x < 3; x++)
                column[i * dim + x] = f->cp_vectors[(i * vn + j) * 3 + x] * w;
            if (dim == 4)
                column[i * 4 + 3] = w;
        }
        spline_ders(dim, f->u_degree, un, uk, column, u, u_side, n_der, ders);
        for (int k = 0; k < n1; k++)
            memcpy(along_u + (k * vn + j) * dim, ders + k * dim, sizeof *ders * (size_t)dim);
    }
    for (int k = 0; k < n1; k++) {
        spline_ders(dim, f->v_degree, vn, vk, along_u + k * vn * dim, v, v_side, n_der - k, ders);
        memcpy(a + k * n1 * dim, ders, sizeof *ders * (size_t)((n_der - k + 1) * dim));
    }
    if (dim == 4)
        rational_ders(a, n_der, n1, 1, out);
    else
        memcpy(out, a, sizeof *a * (size_t)(n1 * n1 * 3));
    int i = 0;
    for (int d = 0; d <= n_der; d++)
        for (int l = 0; l <= d; l++, i++)
            memcpy(c_array + 3 * i, out + ((d - l) * n1 + l) * 3, sizeof *out * 3);
    free(uk);
    free(vk);
    free(column);
    free(along_u);
    free(ders);
    free(a);
    free(out);
    return BS_OK;
}

EXPORT int DCM3_spline_surface_parameter_limits(dcm_system *s, void *sgn, double *umin, double *umax,
                                                double *vmin, double *vmax)
{
    ENTER(s);
    *umin = *umax = *vmin = *vmax = 0;
    bs_node *b = held(s, sgn, BS_SURFACE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    double *uk = surface_knots(&b->surface, 0), *vk = surface_knots(&b->surface, 1);
    *umin = uk[b->surface.u_degree];
    *umax = uk[b->surface.u_cp_n];
    *vmin = vk[b->surface.v_degree];
    *vmax = vk[b->surface.v_cp_n];
    free(uk);
    free(vk);
    return BS_OK;
}

/* Answers both counts always, and fills each array when given. */
EXPORT int DCM3_spline_surface_discontinuities(dcm_system *s, void *sgn, int nth_uder, int nth_vder,
                                               int *n_udiscons, int *n_vdiscons, double *udiscons,
                                               double *vdiscons)
{
    ENTER(s);
    *n_udiscons = *n_vdiscons = 0;
    bs_node *b = held(s, sgn, BS_SURFACE);
    if (b == NULL)
        return BS_NOT_A_SPLINE;
    double *uk = surface_knots(&b->surface, 0), *vk = surface_knots(&b->surface, 1);
    *n_udiscons = knot_discontinuities(uk, b->surface.u_degree, b->surface.u_cp_n, nth_uder, udiscons);
    *n_vdiscons = knot_discontinuities(vk, b->surface.v_degree, b->surface.v_cp_n, nth_vder, vdiscons);
    free(uk);
    free(vk);
    return BS_OK;
}

/* ---------------------------------------------------------------- generated surfaces */

static int is_sweep(int type)
{
    return type == GT_SWEEP_SURFACE || type == GT_SWEEP_SPLINE_SURFACE;
}

static double length(const double *v)
{
    return sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
}

static void cross(const double *a, const double *b, double *out)
{
    double c[3] = { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
    memcpy(out, c, sizeof c);
}

/*
 * Merges the fields in marks into g, a copy of the surface held or a new one (before is the
 * generator spline held, or nothing), and sets in's bad data mask. Answers the
 * GeneratedSurfaceStatus: Ok when the surface is complete. A generator spline given replaces a
 * generator node, and its own bad data mask tells its faults.
 */
static int gen_merge(dcm_system *s, bs_node *g, const bs_data *before, gen_data *in)
{
    int mask = in->gen_surf_datamask, bad = 0, status = GS_OK;
    if (mask & GSM_TYPE)
        g->type = in->type;
    if (mask & GSM_DIRECTION)
        memcpy(g->direction, in->direction, sizeof g->direction);
    if (mask & GSM_BASEPOINT)
        memcpy(g->basepoint, in->basepoint, sizeof g->basepoint);
    if ((mask & GSM_GENERATOR_BS) && in->generator_bs != NULL) {
        g->generator = NULL;
        if (!bs_merge(s, &g->curve, before, in->generator_bs) || curve_status(&g->curve) != BS_OK)
            bad |= GSM_GENERATOR_BS;
    }
    if (mask & GSM_GENERATOR_GNODE) {
        g->generator = in->generator_gnode;
        if (g->generator != NULL && stub_find(s, g->generator, KIND_G) == NULL)
            bad |= GSM_GENERATOR_GNODE;
    }
    if (!is_sweep(g->type) && g->type != GT_SPIN_SURFACE) {
        bad |= GSM_TYPE;
        status |= GS_UNDEFINED_ERROR;
    }
    if ((bad & (GSM_GENERATOR_BS | GSM_GENERATOR_GNODE)) || (g->generator == NULL && g->curve.data_mask == 0))
        status |= GS_INVALID_GENERATOR;
    if (length(g->direction) == 0) {
        bad |= GSM_DIRECTION;
        status |= is_sweep(g->type) ? GS_SWEEP_DIRECTION_INCORRECT : GS_UNDEFINED_ERROR;
    }
    in->gen_surf_bad_data_mask = bad;
    return status;
}

/* The generator spline of g: its own, or the one a spline curve node given as generator holds. */
static const bs_data *generator_spline(bs_node *g)
{
    if (g->generator == NULL)
        return g->curve.data_mask != 0 ? &g->curve : NULL;
    bs_node *b = g->generator->bs;
    return b != NULL && b->kind == BS_CURVE ? &b->curve : NULL;
}

/* The generator's derivatives up to n_der at t, 3 values each: from its spline, or from the
   application through parametric_curve_evaluator, which gives second derivatives at most. */
static int generator_ders(dcm_system *s, bs_node *g, double t, int side, int n_der, double *out)
{
    const bs_data *spline = generator_spline(g);
    if (spline != NULL) {
        curve c;
        if (curve_of(s, spline, &c) != BS_OK)
            return GS_INVALID_GENERATOR;
        curve_ders(&c, t, side, n_der, out);
        curve_free(&c);
        return GS_OK;
    }
    if (g->generator == NULL || s->fn[FN_PARAMETRIC_CURVE_EVALUATOR] == NULL)
        return GS_INVALID_GENERATOR;
    if (n_der > 2)
        return GS_UNDEFINED_ERROR;
    double d[9] = { 0 };
    ((void (*)(double *, double *, double *, void *, double))s->fn[FN_PARAMETRIC_CURVE_EVALUATOR])(
        d, d + 3, d + 6, g->generator->app, t);
    memcpy(out, d, sizeof *d * (size_t)(3 * (n_der + 1)));
    return GS_OK;
}

static int generator_limits(dcm_system *s, bs_node *g, double *min, double *max)
{
    const bs_data *spline = generator_spline(g);
    if (spline != NULL) {
        if (curve_status(spline) != BS_OK)
            return GS_INVALID_GENERATOR;
        double *k = curve_knots(spline);
        *min = k[spline->degree];
        *max = k[spline->cp_n];
        free(k);
        return GS_OK;
    }
    if (g->generator == NULL || s->fn[FN_PARAMETRIC_CURVE_LIMITS] == NULL)
        return GS_INVALID_GENERATOR;
    ((int (*)(double *, double *, void *))s->fn[FN_PARAMETRIC_CURVE_LIMITS])(min, max, g->generator->app);
    return GS_OK;
}

/*
 * The partial derivatives up to n_der at (u, v) from the generator's derivatives c at u, 3 values
 * each: for each order d, from d in u down to d in v. A sweep is C(u) + v a and a spin is
 * b + R(v) (C(u) - b), with a the unit direction, b the base point and R(v) the turn by v about a;
 * each derivative in v of R(v) y is a crossed with the one before.
 */
static void generated_ders(const bs_node *g, const double *c, double v, int n_der, double *out)
{
    double a[3];
    for (int x = 0; x < 3; x++)
        a[x] = g->direction[x] / length(g->direction);
    for (int d = 0, i = 0; d <= n_der; d++)
        for (int l = 0; l <= d; l++, i++) {
            int k = d - l;
            double *o = out + 3 * i;
            if (is_sweep(g->type)) {
                for (int x = 0; x < 3; x++)
                    o[x] = l == 0 ? c[3 * k + x] + (k == 0 ? v * a[x] : 0) : (l == 1 && k == 0 ? a[x] : 0);
                continue;
            }
            double y[3], ay[3], dot = 0;
            for (int x = 0; x < 3; x++) {
                y[x] = c[3 * k + x] - (k == 0 ? g->basepoint[x] : 0);
                dot += a[x] * y[x];
            }
            cross(a, y, ay);
            for (int x = 0; x < 3; x++)
                o[x] = y[x] * cos(v) + ay[x] * sin(v) + a[x] * dot * (1 - cos(v));
            for (int j = 0; j < l; j++)
                cross(a, o, o);
            for (int x = 0; k == 0 && l == 0 && x < 3; x++)
                o[x] += g->basepoint[x];
        }
}

EXPORT dcm_node *DCM3_add_generated_surface_g(dcm_system *s, void *ag, gen_data *data, int *status)
{
    ENTER(s);
    bs_data none = { 0 };
    bs_node *b = calloc(1, sizeof *b);
    b->kind = BS_GENERATED;
    *status = s == NULL ? GS_UNDEFINED_ERROR : gen_merge(s, b, &none, data);
    if (*status != GS_OK) {
        bs_node_free(b);
        return NULL;
    }
    return add_node(s, ag, b);
}

/* Answers the fields the mask asks; a generator spline asked for is answered as an enquiry of a
   spline curve is, into the struct generator_bs points to. */
EXPORT int DCM3_enquire_generated_surface(dcm_system *s, void *gsgn, gen_data *data)
{
    ENTER(s);
    bs_node *b = held(s, gsgn, BS_GENERATED);
    if (b == NULL)
        return GS_UNDEFINED_ERROR;
    int mask = data->gen_surf_datamask;
    data->gen_surf_bad_data_mask = 0;
    if (mask & GSM_TYPE)
        data->type = b->type;
    if (mask & GSM_DIRECTION)
        memcpy(data->direction, b->direction, sizeof b->direction);
    if (mask & GSM_BASEPOINT)
        memcpy(data->basepoint, b->basepoint, sizeof b->basepoint);
    if (mask & GSM_GENERATOR_GNODE)
        data->generator_gnode = b->generator;
    if ((mask & GSM_GENERATOR_BS) && data->generator_bs != NULL)
        bs_answer(s, &b->curve, data->generator_bs);
    return GS_OK;
}

EXPORT int DCM3_update_generated_surface(dcm_system *s, void *gsgn, gen_data *data)
{
    ENTER(s);
    bs_node *b = held(s, gsgn, BS_GENERATED);
    if (b == NULL)
        return GS_UNDEFINED_ERROR;
    bs_node next = *b;
    copy_data(&curve_layout, &next.curve, &b->curve, sizeof next.curve);
    int status = gen_merge(s, &next, &b->curve, data);
    if (status != GS_OK) {
        free_arrays(&curve_layout, &next.curve);
        return status;
    }
    free_arrays(&curve_layout, &b->curve);
    *b = next;
    return GS_OK;
}

/* The limits of the generator's parameter, u. */
EXPORT int DCM3_generated_surface_parameter_limits(dcm_system *s, void *gn, double *min, double *max)
{
    ENTER(s);
    *min = *max = 0;
    bs_node *b = held(s, gn, BS_GENERATED);
    return b == NULL ? GS_UNDEFINED_ERROR : generator_limits(s, b, min, max);
}

/* The point and partial derivatives up to n_der at (u, v), side being that of u. */
EXPORT int DCM3_generated_surface_evaluator(dcm_system *s, void *gn, double u, double v, int n_der, int side,
                                            double *c_array)
{
    ENTER(s);
    bs_node *b = held(s, gn, BS_GENERATED);
    if (b == NULL)
        return GS_UNDEFINED_ERROR;
    double *c = malloc(sizeof *c * (size_t)(3 * (n_der + 1) + 1));
    int status = generator_ders(s, b, u, side, n_der, c);
    if (status == GS_OK)
        generated_ders(b, c, v, n_der, c_array);
    free(c);
    return status;
}

/*
 * The generator's discontinuities in u: the knots of its spline, or what the application tells
 * through pcurve_n_discons and pcurve_discon_values, which give them whatever nth_der. Answers the
 * count always, and fills discons when given.
 */
EXPORT int DCM3_generated_surface_discontinuities(dcm_system *s, void *gsgn, int nth_der, int *n_discons,
                                                  double *discons)
{
    ENTER(s);
    *n_discons = 0;
    bs_node *b = held(s, gsgn, BS_GENERATED);
    if (b == NULL)
        return GS_UNDEFINED_ERROR;
    const bs_data *spline = generator_spline(b);
    if (spline != NULL) {
        if (curve_status(spline) != BS_OK)
            return GS_INVALID_GENERATOR;
        double *k = curve_knots(spline);
        *n_discons = knot_discontinuities(k, spline->degree, spline->cp_n, nth_der, discons);
        free(k);
        return GS_OK;
    }
    if (b->generator == NULL || s->fn[FN_PCURVE_N_DISCONS] == NULL)
        return GS_INVALID_GENERATOR;
    *n_discons = ((int (*)(void *))s->fn[FN_PCURVE_N_DISCONS])(b->generator->app);
    if (discons != NULL && *n_discons > 0 && s->fn[FN_PCURVE_DISCON_VALUES] != NULL)
        ((void (*)(void *, double *))s->fn[FN_PCURVE_DISCON_VALUES])(b->generator->app, discons);
    return GS_OK;
}
